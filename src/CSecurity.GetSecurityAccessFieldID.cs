/*
 * Translates a security level, an object type and a permission name into the integer ID of the
 * matching access field, taking it from constant sets nested in CEnumerator, and returns -1 when
 * no field matches. After it checks that both enum arguments are declared members and the name is
 * non-empty, the path depends on the level. Application-level requests go through a switch on the
 * name, then on the object type, and return at once. Every other level goes through a switch on
 * the object type, then on the name, for the levels that object supports. Diagnostics log Enter at
 * the start and Leave in a finally block, so both return points and every exception get a matching
 * Leave. Names are matched exactly and case-sensitively, because C# string switches compare
 * ordinally.
 */
using Wrench_DataContract;
using Wrench_Radar;
using Wrench_Utilities;
using System;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// The result is either a value read from one of CEnumerator's permission sets or -1. The
        /// method throws only for undeclared enum values, an empty name, or an unknown name at
        /// application level, so -1 is the only sign of a non-matching combination. Example:
        /// (SEC_APPLICATION, PART, "CAN_VIEW") returns CEnumerator.AppPart.CAN_VIEW, but
        /// (SEC_GROUP, PART, "CAN_VIEW") returns -1, because PART has no case in the object-type
        /// switch used for non-application levels.
        /// </summary>
        public int GetSecurityAccessFieldID(CEnumerator.SecurityLevel eSecrurityLevel, CEnumerator.Objects eObjectType, string sFieldName)
        {
            // The diagnostics helper is built before the try block from the class's moBaton field,
            // passed by reference, so that the finally block can reach it to log Leave.
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            // This starting value is never read. The validated argument replaces it before any
            // branch tests the level, and if validation throws, the level is not used at all.
            CEnumerator.SecurityLevel eSecLevel = CEnumerator.SecurityLevel.SEC_USER;
            // -1 is the no-match result. Every branch that does not recognise the combination
            // leaves it untouched, and both return statements hand it back unchanged.
            int lValue = -1;

            try
            {
                // Enter is logged inside the try, so the Leave call in the finally block runs even
                // if this call or the validation below throws.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //! Validate parameters and initialize local variables.
                if (!(Enum.IsDefined(typeof(CEnumerator.SecurityLevel), eSecrurityLevel)) || !(Enum.IsDefined(typeof(CEnumerator.Objects), eObjectType)) || sFieldName.Length < 1)
                {
                    // This throws for an undeclared enum value or an empty name, using message 2
                    // of the Security module. Enum.IsDefined accepts only a value equal to a
                    // declared member, so a value cast from an arbitrary integer with no member
                    // behind it is rejected here. With no catch block, the exception reaches the
                    // caller after the finally block has logged Leave.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Security, 2));
                }
                // From here on the method tests only this local copy of the level.
                eSecLevel = eSecrurityLevel;

                // The application level is handled entirely inside this block and returns from
                // within the try. No application-level request goes on to the object-type switch
                // further down, so the two halves of the method can be changed independently.
                if (eSecLevel == CEnumerator.SecurityLevel.SEC_APPLICATION)
                {
                    // At this level the permission name is the outer key and the object type the
                    // inner one. A name listed here, paired with an object type its inner switch
                    // lacks, keeps -1. A name not listed at all reaches the default case and
                    // throws. Example: "CAN_APPROVE" with COMPANY resolves at group level, but at
                    // application level it throws "Invalid parameters provided".
                    switch (sFieldName)
                    {
                        case "CAN_ADD":
                            // Each object type maps to the CAN_ADD member of its own application
                            // set. DIRECTORY maps to the AppSecFile set rather than a set named
                            // after directories. MDR, PERFORMANCE_INDICATOR and the other object
                            // types without a case here leave -1.
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.COMPANY: lValue = CEnumerator.AppSecCompanies.CAN_ADD; break;
                                case CEnumerator.Objects.PROJECT: lValue = CEnumerator.AppSecProjects.CAN_ADD; break;
                                case CEnumerator.Objects.ROLE: lValue = CEnumerator.AppSecRoles.CAN_ADD; break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_ADD; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_ADD; break;
                                case CEnumerator.Objects.USER: lValue = CEnumerator.AppSecUsers.CAN_ADD; break;
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_ADD; break;
                                case CEnumerator.Objects.SQADCHECK: lValue = CEnumerator.AppSqaudcheck.CAN_ADD; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_ADD; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_ADD; break;
                                case CEnumerator.Objects.STANDARD_FILE: lValue = CEnumerator.AppStandardFile.CAN_ADD; break;
                                case CEnumerator.Objects.DIRECTORY: lValue = CEnumerator.AppSecFile.CAN_ADD; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_ADD; break;
                                case CEnumerator.Objects.PART: lValue = CEnumerator.AppPart.CAN_ADD; break;
                            }
                            break;
                        // CAN_EDIT covers the same object types as CAN_ADD plus MDR, so
                        // (SEC_APPLICATION, MDR, "CAN_EDIT") returns AppMDR.CAN_EDIT, while
                        // (SEC_APPLICATION, MDR, "CAN_ADD") returns -1.
                        case "CAN_EDIT":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.COMPANY: lValue = CEnumerator.AppSecCompanies.CAN_EDIT; break;
                                case CEnumerator.Objects.PROJECT: lValue = CEnumerator.AppSecProjects.CAN_EDIT; break;
                                case CEnumerator.Objects.ROLE: lValue = CEnumerator.AppSecRoles.CAN_EDIT; break;
                                // DOCUMENT maps to the member CAN_EDIT_VERSION, not a member named
                                // CAN_EDIT. The value returned for the generic edit name is
                                // therefore the document-version edit ID.
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_EDIT_VERSION; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_EDIT; break;
                                case CEnumerator.Objects.USER: lValue = CEnumerator.AppSecUsers.CAN_EDIT; break;
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_EDIT; break;
                                case CEnumerator.Objects.SQADCHECK: lValue = CEnumerator.AppSqaudcheck.CAN_EDIT; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_EDIT; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_EDIT; break;
                                case CEnumerator.Objects.STANDARD_FILE: lValue = CEnumerator.AppStandardFile.CAN_EDIT; break;
                                case CEnumerator.Objects.DIRECTORY: lValue = CEnumerator.AppSecFile.CAN_EDIT; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_EDIT; break;
                                case CEnumerator.Objects.PART: lValue = CEnumerator.AppPart.CAN_EDIT; break;
                                case CEnumerator.Objects.MDR: lValue = CEnumerator.AppMDR.CAN_EDIT; break;
                            }
                            break;
                        // CAN_DELETE covers the same object types as CAN_ADD. MDR is not included,
                        // so (SEC_APPLICATION, MDR, "CAN_DELETE") keeps -1.
                        case "CAN_DELETE":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.COMPANY: lValue = CEnumerator.AppSecCompanies.CAN_DELETE; break;
                                case CEnumerator.Objects.PROJECT: lValue = CEnumerator.AppSecProjects.CAN_DELETE; break;
                                case CEnumerator.Objects.ROLE: lValue = CEnumerator.AppSecRoles.CAN_DELETE; break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_DELETE; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_DELETE; break;
                                case CEnumerator.Objects.USER: lValue = CEnumerator.AppSecUsers.CAN_DELETE; break;
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_DELETE; break;
                                case CEnumerator.Objects.SQADCHECK: lValue = CEnumerator.AppSqaudcheck.CAN_DELETE; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_DELETE; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_DELETE; break;
                                case CEnumerator.Objects.STANDARD_FILE: lValue = CEnumerator.AppStandardFile.CAN_DELETE; break;
                                case CEnumerator.Objects.DIRECTORY: lValue = CEnumerator.AppSecFile.CAN_DELETE; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_DELETE; break;
                                case CEnumerator.Objects.PART: lValue = CEnumerator.AppPart.CAN_DELETE; break;
                            }
                            break;
                        // Only four object types have an application-level view field. Any other
                        // type, for example COMPANY or BOM, keeps -1 without an exception.
                        case "CAN_VIEW":
                            switch (eObjectType)
                            {
                                // As with editing, DOCUMENT resolves to the version-level member
                                // CAN_VIEW_VERSION.
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_VIEW_VERSION; break;
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_VIEW; break;
                                case CEnumerator.Objects.PART: lValue = CEnumerator.AppPart.CAN_VIEW; break;
                                case CEnumerator.Objects.MDR: lValue = CEnumerator.AppMDR.CAN_VIEW; break;
                            }
                            break;
                        // CAN_COMPLETE reaches the most object types of any application-level
                        // name, including MDR and PERFORMANCE_INDICATOR.
                        case "CAN_COMPLETE":
                            switch (eObjectType)
                            {
                                // These five cases only break, so they behave exactly like an
                                // unlisted object type: the request does not throw and the result
                                // stays -1.
                                case CEnumerator.Objects.DOCUMENT_TYPE: break;
                                case CEnumerator.Objects.DOCUMENT_SUBTYPE: break;
                                case CEnumerator.Objects.DOCUMENT_VERSION: break;
                                case CEnumerator.Objects.MANAGE_SECURITY_OBJECT: break;
                                case CEnumerator.Objects.OPERATION_WINDOW_DASHBOARD: break;
                                case CEnumerator.Objects.COMPANY: lValue = CEnumerator.AppSecCompanies.CAN_COMPLETE; break;
                                case CEnumerator.Objects.PROJECT: lValue = CEnumerator.AppSecProjects.CAN_COMPLETE; break;
                                case CEnumerator.Objects.ROLE: lValue = CEnumerator.AppSecRoles.CAN_COMPLETE; break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_COMPLETE; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_COMPLETE; break;
                                case CEnumerator.Objects.USER: lValue = CEnumerator.AppSecUsers.CAN_COMPLETE; break;
                                // TASKCODE returns AppTaskCode.CAN_MANAGE_TASKCODE here.
                                // "CAN_MANAGE_TASKCODE" returns the same member for TASKCODE, so
                                // the two names give identical IDs for that object.
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_MANAGE_TASKCODE; break;
                                case CEnumerator.Objects.SQADCHECK: lValue = CEnumerator.AppSqaudcheck.CAN_COMPLETE; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_COMPLETE; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_COMPLETE; break;
                                case CEnumerator.Objects.STANDARD_FILE: lValue = CEnumerator.AppStandardFile.CAN_COMPLETE; break;
                                case CEnumerator.Objects.DIRECTORY: lValue = CEnumerator.AppSecFile.CAN_COMPLETE; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_COMPLETE; break;
                                case CEnumerator.Objects.PART: lValue = CEnumerator.AppPart.CAN_COMPLETE; break;
                                case CEnumerator.Objects.MDR: lValue = CEnumerator.AppMDR.CAN_COMPLETE; break;
                                // PERFORMANCE_INDICATOR takes its value from the AppPi set, which
                                // also supplies its CAN_SUBMIT field further down.
                                case CEnumerator.Objects.PERFORMANCE_INDICATOR: lValue = CEnumerator.AppPi.CAN_COMPLETELVE; break;
                            }
                            break;
                        // The print permission exists only for BOM at this level. Every other
                        // object type keeps -1.
                        case "CAN_PRINT":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_PRINT; break;
                            }
                            break;
                        // Bypass, reassign-resources, redirect and start-workflow follow one
                        // pattern. DOCUMENT, TRANSMITTAL, ECN, ECR and BOM each map to the
                        // matching member of their own set. DOCUMENT_VERSION is named but assigns
                        // nothing, and every other type keeps -1.
                        case "CAN_BYPASS":
                            switch (eObjectType)
                            {
                                // Application-level bypass for DOCUMENT_VERSION returns -1.
                                // Version bypass is resolved only for group and user levels,
                                // through the GrpUserSecDocumentVersion set in the object-type
                                // switch below.
                                case CEnumerator.Objects.DOCUMENT_VERSION: break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_BYPASS; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_BYPASS; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_BYPASS; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_BYPASS; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_BYPASS; break;
                            }
                            break;
                        // Same five object types as bypass, each returning its own set's
                        // CAN_REASSIGN_RESOURCES member.
                        case "CAN_REASSIGN_RESOURCES":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.DOCUMENT_VERSION: break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_REASSIGN_RESOURCES; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_REASSIGN_RESOURCES; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_REASSIGN_RESOURCES; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_REASSIGN_RESOURCES; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_REASSIGN_RESOURCES; break;
                            }
                            break;
                        // Same shape again. A change made to one of these four groups usually has
                        // a counterpart in the other three.
                        case "CAN_REDIRECT":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.DOCUMENT_VERSION: break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_REDIRECT; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_REDIRECT; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_REDIRECT; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_REDIRECT; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_REDIRECT; break;
                            }
                            break;
                        // The regret permission exists only for BOM.
                        case "CAN_REGRET":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_REGRET; break;
                            }
                            break;
                        // Only TASKCODE has this field, and it shares its value with the TASKCODE
                        // completion field above.
                        case "CAN_MANAGE_TASKCODE":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_MANAGE_TASKCODE; break;
                            }
                            break;
                        // The moderator permission exists only for SQADCHECK, whose constants are
                        // in the AppSqaudcheck set.
                        case "CAN_MODERATOR":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.SQADCHECK: lValue = CEnumerator.AppSqaudcheck.CAN_MODERATOR; break;
                            }
                            break;
                        // These five names are accepted, so they do not reach the throwing default
                        // case. They never assign a value, though, so at application level they
                        // return -1 for every object type.
                        case "CAN_RELEASE":
                            break;
                        case "CAN_REVISE":
                            break;
                        case "CAN_FAST_TRACK_REVISE":
                            break;
                        case "CAN_APP_REJ_CR_REQUEST": break;
                        case "CAN_APP_REJ_CN_REQUEST": break;
                        // Like bypass, start-workflow resolves for DOCUMENT, TRANSMITTAL, ECN, ECR
                        // and BOM here. At group level the same name resolves through the
                        // document-version, role, transmittal and user sets instead.
                        case "CAN_START_WORKFLOW":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.DOCUMENT_VERSION: break;
                                case CEnumerator.Objects.DOCUMENT: lValue = CEnumerator.AppSecDocument.CAN_START_WORKFLOW; break;
                                case CEnumerator.Objects.TRANSMITTAL: lValue = CEnumerator.AppSecTransmittal.CAN_START_WORKFLOW; break;
                                case CEnumerator.Objects.ECN: lValue = CEnumerator.AppEcn.CAN_START_WORKFLOW; break;
                                case CEnumerator.Objects.ECR: lValue = CEnumerator.AppEcr.CAN_START_WORKFLOW; break;
                                case CEnumerator.Objects.BOM: lValue = CEnumerator.AppBom.CAN_START_WORKFLOW; break;
                            }
                            break;
                        // Time-log administration exists only for TASKCODE.
                        case "CAN_ADMIN_TIME_LOGS":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.TASKCODE: lValue = CEnumerator.AppTaskCode.CAN_ADMIN_TIME_LOGS; break;
                            }
                            break;
                        // Submit applies to OPERATION_WINDOW_DASHBOARD and PERFORMANCE_INDICATOR.
                        // This is the only application-level name that returns a value for the
                        // dashboard type, which only breaks under CAN_COMPLETE.
                        case "CAN_SUBMIT":
                            switch (eObjectType)
                            {
                                case CEnumerator.Objects.OPERATION_WINDOW_DASHBOARD: lValue = CEnumerator.AppOperationDashboard.CAN_SUBMIT; break;
                                case CEnumerator.Objects.PERFORMANCE_INDICATOR: lValue = CEnumerator.AppPi.CAN_SUBMIT; break;
                            }
                            break;
                        // Only the application level throws for an unknown name. The group and
                        // user switches below keep -1 for names they do not know, so a misspelled
                        // name fails loudly here and silently there.
                        default:
                            throw new Exception("Invalid parameters provided");
                    }
                    // Returning from inside the try still runs the finally block, so Leave is
                    // logged before the caller receives the value.
                    return lValue;
                }

                // Levels other than application arrive here. Each object case tests the level
                // itself, so -1 comes back without an exception for any level a case does not name
                // and for any object type without a case, such as DOCUMENT, ECN, BOM or PART.
                // Example: (SEC_GROUP, BOM, "CAN_ADD") returns -1, though the same arguments at
                // application level return AppBom.CAN_ADD.
                switch (eObjectType)
                {
                    // Document versions are the one object where group and user levels share a
                    // field list. The first switch runs for both levels, and the second adds
                    // user-only names on top.
                    case CEnumerator.Objects.DOCUMENT_VERSION:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP || eSecLevel == CEnumerator.SecurityLevel.SEC_USER)
                        {
                            // Every name in this switch begins with CAN_, and every name in the
                            // user-only switch below begins with USER_ACCESS_. For a user-level
                            // request at most one of the two switches assigns a value, so neither
                            // overwrites the other.
                            switch (sFieldName)
                            {
                                // Each name here returns the GrpUserSecDocumentVersion member of
                                // the same name, for both group and user level. The value does not
                                // depend on which of the two levels was requested.
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_ADD;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_DELETE;
                                    break;
                                case "CAN_OBSOLETE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_OBSOLETE;
                                    break;
                                case "CAN_REVOKE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_REVOKE;
                                    break;
                                case "CAN_RELEASE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_RELEASE;
                                    break;
                                case "CAN_CANCEL_OTHERS_CHECKOUT":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_CANCEL_OTHERS_CHECKOUT;
                                    break;
                                case "CAN_CONVERTTO_PDF":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_CONVERTTO_PDF;
                                    break;
                                case "CAN_BYPASS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_BYPASS;
                                    break;
                                case "CAN_REDIRECT":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_REDIRECT;
                                    break;
                                case "CAN_REASSIGN_RESOURCES":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_REASSIGN_RESOURCES;
                                    break;
                                case "CAN_RAISE_CHANGE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_RAISE_CHANGE;
                                    break;
                                case "CAN_APPROVE_CHANGE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_APPROVE_CHANGE;
                                    break;
                                case "CAN_EDIT_WORK_IN_PROGRESS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_EDIT_WORK_IN_PROGRESS;
                                    break;
                                case "CAN_EDIT_TRANSMITTAL_RELEASED":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_EDIT_TRANSMITTAL_RELEASED;
                                    break;
                                case "CAN_EDIT_WORKFLOW_COMPLETED":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_EDIT_WORKFLOW_COMPLETED;
                                    break;
                                case "CAN_HANDLE_OLD_REV":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_HANDLE_OLD_REV;
                                    break;
                                case "CAN_HANDLE_PR":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_HANDLE_PR;
                                    break;
                                case "CAN_HANDLE_SR":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_HANDLE_SR;
                                    break;
                                case "CAN_APPROVE_PRINT_REQUEST":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_APPROVE_PRINT_REQUEST;
                                    break;
                                case "CAN_APPROVE_SCAN_REQUEST":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_APPROVE_SCAN_REQUEST;
                                    break;
                                case "CAN_UPDATE_APP_STAT_CODE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_UPDATE_APP_STAT_CODE;
                                    break;
                                // The case label and the constant are spelled differently. Callers
                                // must pass the label's spelling exactly, and they get back
                                // GrpUserSecDocumentVersion.CAN_HANDLE_OBSOLETE.
                                case "CAN_HANDLE_OBSELETE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_HANDLE_OBSOLETE;
                                    break;
                                case "CAN_START_WORKFLOW":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_START_WORKFLOW;
                                    break;
                                case "CAN_SEND_PRINT_REQUEST":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_SEND_PRINT_REQUEST;
                                    break;
                                case "CAN_SEND_SCAN_REQUEST":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_SEND_SCAN_REQUEST;
                                    break;
                                case "CAN_VIEW_SPECTOR":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_SPECTOR;
                                    break;
                                case "CAN_VIEW_WORK_IN_PROGRESS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_WORK_IN_PROGRESS;
                                    break;
                                case "CAN_VIEW_TRANSMITTAL_RELEASED":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_TRANSMITTAL_RELEASED;
                                    break;
                                // Here too the label and the constant differ. The name to pass is
                                // the label, and the value comes from CAN_VIEW_WORKLOW_COMPLETED
                                // as written.
                                case "CAN_VIEW_WORKFLOW_COMPLETED":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_WORKLOW_COMPLETED;
                                    break;
                                case "CAN_COPY_WIP":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_COPY_WIP;
                                    break;
                                case "CAN_COPY_TRANSREL_WFCOMP":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_COPY_TRANSREL_WFCOMP;
                                    break;
                                case "CAN_PRINT_WIP":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_PRINT_WIP;
                                    break;
                                case "CAN_PRINT_TRANSREL_WFCOMP":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_PRINT_TRANSREL_WFCOMP;
                                    break;
                                // CAN_MANAGE_SECURITY also appears in the company, role and
                                // transmittal group lists. Each resolves to its own set's member,
                                // so the object type decides which value is returned.
                                case "CAN_MANAGE_SECURITY":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_MANAGE_SECURITY;
                                    break;
                                case "CAN_STAMP":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_STAMP;
                                    break;
                                case "CAN_UPDATE_INT_APP_STAT_CODE":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_UPDATE_INT_APP_STAT_CODE;
                                    break;
                                case "CAN_VIEW_RELATED_FILES":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_RELATED_FILES;
                                    break;
                                case "CAN_VIEW_COMMENTS_MARKUPS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_VIEW_COMMENTS_MARKUPS;
                                    break;
                                case "CAN_ADD_RELATED_FILES":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_ADD_RELATED_FILES;
                                    break;
                                case "CAN_ADD_COMMENTS_MARKUPS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_ADD_COMMENTS_MARKUPS;
                                    break;
                                case "CAN_REPLACE_REMOVE_RELATED_FILES":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_REPLACE_REMOVE_RELATED_FILES;
                                    break;
                                case "CAN_REPLACE_REMOVE_MARKUPS_COMMENTS":
                                    lValue = CEnumerator.GrpUserSecDocumentVersion.CAN_REPLACE_REMOVE_MARKUPS_COMMENTS;
                                    break;
                            }
                        }
                        // This runs after the shared switch, and only at user level. Example:
                        // (SEC_USER, DOCUMENT_VERSION, "USER_ACCESS_SPECTER") passes the first
                        // switch unmatched and is assigned here. (SEC_GROUP, DOCUMENT_VERSION,
                        // "USER_ACCESS_SPECTER") skips this block and returns -1.
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_USER)
                        {
                            switch (sFieldName)
                            {
                                case "USER_ACCESS_VIEW_DOC":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_VIEW_DOC;
                                    break;
                                case "USER_ACCESS_EDIT_TRANSMITTAL_RELEASED":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_EDIT_TRANSMITTAL_RELEASED;
                                    break;
                                case "USER_ACCESS_CHECKIN_CHECKOUT":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_CHECKIN_CHECKOUT;
                                    break;
                                case "USER_ACCESS_ATTACHMENT":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_ATTACHMENT;
                                    break;
                                case "USER_ACCESS_COMMENT_MARKUP":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_COMMENT_MARKUP;
                                    break;
                                case "USER_ACCESS_SPECTER":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_SPECTER;
                                    break;
                                case "USER_ACCESS_SQUADCHECK":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_SQUADCHECK;
                                    break;
                                case "USER_ACCESS_CLIENT_COMMENTS":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_CLIENT_COMMENTS;
                                    break;
                                case "USER_ACCESS_REFER_DOCUMENT":
                                    lValue = CEnumerator.UserSecDocumentVersion2.USER_ACCESS_REFER_DOCUMENT;
                                    break;
                            }
                        }
                        break;
                    case CEnumerator.Objects.COMPANY:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_APPLICATION && sFieldName == "EDIT_PROJECT")
                        {
                            lValue = CEnumerator.AppSecCompanies.EDIT_PROJECT;
                        }
                        // Company fields are resolved here only at group level. A user-level
                        // COMPANY request returns -1 for every name, including the basic CAN_ADD
                        // and CAN_VIEW.
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP)
                        {
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_DELETE;
                                    break;
                                case "CAN_APPROVE":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_APPROVE;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_VIEW;
                                    break;
                                case "CAN_MANAGE_SECURITY":
                                    lValue = CEnumerator.GrpUserSecCompanies4.CAN_MANAGE_SECURITY;
                                    break;
                            }
                        }
                        break;
                    // At group and user level a PROJECT request keeps -1, whatever the field name.
                    case CEnumerator.Objects.PROJECT:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_APPLICATION && sFieldName == "EDIT_WBS")
                        {
                            lValue = CEnumerator.AppSecProjects2.EDIT_WBS;
                        }
                        break;
                    // ROLE splits by level. User level knows only the two USER_ACCESS_ names, and
                    // group level knows the CAN_ list. The two ifs test different levels, so at
                    // most one of them runs.
                    case CEnumerator.Objects.ROLE:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_USER)
                        {
                            switch (sFieldName)
                            {
                                case "USER_ACCESS_LINK":
                                    lValue = CEnumerator.UserSecRoles.USER_ACCESS_LINK;
                                    break;
                                case "USER_ACCESS_REFER":
                                    lValue = CEnumerator.UserSecRoles.USER_ACCESS_REFER;
                                    break;
                            }
                        }
                        // Example: (SEC_GROUP, ROLE, "CAN_ADD") returns GrpUserSecRoles3.CAN_ADD,
                        // while (SEC_USER, ROLE, "CAN_ADD") was skipped by the block above and
                        // returns -1.
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP)
                        {
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_DELETE;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_VIEW;
                                    break;
                                case "CAN_COPY":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_COPY;
                                    break;
                                case "CAN_RAISE_CHANGE":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_RAISE_CHANGE;
                                    break;
                                case "CAN_REASSIGN_RESOURCES":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_REASSIGN_RESOURCES;
                                    break;
                                case "CAN_START_WORKFLOW":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_START_WORKFLOW;
                                    break;
                                case "CAN_BYPASS":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_BYPASS;
                                    break;
                                case "CAN_REDIRECT":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_REDIRECT;
                                    break;
                                case "CAN_MANAGE_SECURITY":
                                    lValue = CEnumerator.GrpUserSecRoles3.CAN_MANAGE_SECURITY;
                                    break;
                            }
                        }
                        break;
                    // Transmittal fields exist only at group level. The list includes BOM and PART
                    // names, such as CAN_ADD_BOM and CAN_FAST_TRACK_REVISE_PART, that resolve
                    // through GrpuserSecTransmittal. They return a value only when the object type
                    // is TRANSMITTAL; with BOM or PART as the object type the result is -1.
                    case CEnumerator.Objects.TRANSMITTAL:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP)
                        {
                            // This is the largest group-level list. An unknown name still just
                            // leaves -1, so a typo in a caller's string goes unreported.
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_DELETE;
                                    break;
                                case "CAN_APPROVE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_APPROVE;
                                    break;
                                case "CAN_RELEASE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_RELEASE;
                                    break;
                                case "CAN_RAISE_CHANGE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_RAISE_CHANGE;
                                    break;
                                case "CAN_OBSOLETE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_OBSOLETE;
                                    break;
                                case "CAN_REVOKE":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REVOKE;
                                    break;
                                case "CAN_REJECT":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REJECT;
                                    break;
                                case "CAN_ADD_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_ADD_BOM;
                                    break;
                                case "CAN_EDIT_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_EDIT_BOM;
                                    break;
                                case "CAN_COMPLETE_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_COMPLETE_BOM;
                                    break;
                                case "CAN_RELEASE_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_RELEASE_BOM;
                                    break;
                                case "CAN_REMOVE_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REMOVE_BOM;
                                    break;
                                case "CAN_VIEW_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_VIEW_BOM;
                                    break;
                                case "CAN_VIEW_OLD_REVISIONS":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_VIEW_OLD_REVISIONS;
                                    break;
                                case "CAN_APP_REJ_CN_REQUEST_PART":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_APP_REJ_CN_REQUEST_PART;
                                    break;
                                case "CAN_APP_REJ_CR_REQUEST_PART":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_APP_REJ_CR_REQUEST_PART;
                                    break;
                                case "CAN_APP_REJ_CR_REQUEST_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_APP_REJ_CR_REQUEST_BOM;
                                    break;
                                case "CAN_FAST_TRACK_REVISE_PART":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_FAST_TRACK_REVISE_PART;
                                    break;
                                case "CAN_REASSIGN_RESOURCES":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REASSIGN_RESOURCES;
                                    break;
                                case "CAN_START_WORKFLOW":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_START_WORKFLOW;
                                    break;
                                case "CAN_BYPASS":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_BYPASS;
                                    break;
                                case "CAN_REDIRECT":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REDIRECT;
                                    break;
                                case "CAN_MANAGE_SECURITY":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_MANAGE_SECURITY;
                                    break;
                                case "CAN_CREATE_SPECIAL":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_CREATE_SPECIAL;
                                    break;
                                case "CAN_CREATE_FROM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_CREATE_FROM;
                                    break;
                                case "CAN_REVISE_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_REVISE_BOM;
                                    break;
                                case "CAN_FAST_TRACK_REVISE_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_FAST_TRACK_REVISE_BOM;
                                    break;
                                case "CAN_APP_REJ_CN_REQUEST_BOM":
                                    lValue = CEnumerator.GrpuserSecTransmittal.CAN_APP_REJ_CN_REQUEST_BOM;
                                    break;
                            }
                        }
                        break;
                    // USER splits like ROLE. User level resolves only "USR_ACCESS", which has a
                    // USR_ prefix unlike the USER_ACCESS_ names elsewhere, and group level
                    // resolves the CAN_ list.
                    case CEnumerator.Objects.USER:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_USER)
                        {
                            switch (sFieldName)
                            {
                                case "USR_ACCESS":
                                    lValue = CEnumerator.UserSecUsers.USR_ACCESS;
                                    break;
                            }
                        }
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP)
                        {
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_EDIT;
                                    break;
                                case "CAN_APPROVE":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_APPROVE;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_DELETE;
                                    break;
                                case "CAN_RELEASE":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_RELEASE;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_VIEW;
                                    break;
                                // The BOM-related names listed for USER resolve through
                                // GrpUserSecUsers2, a different set from the same names under
                                // TRANSMITTAL. Example: (SEC_GROUP, USER,
                                // "CAN_FAST_TRACK_REVISE_BOM") returns GrpUserSecUsers2's member,
                                // and with TRANSMITTAL it returns GrpuserSecTransmittal's.
                                case "CAN_FAST_TRACK_REVISE_BOM":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_FAST_TRACK_REVISE_BOM;
                                    break;
                                case "CAN_APP_REJ_CN_REQUEST_BOM":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_APP_REJ_CN_REQUEST_BOM;
                                    break;
                                case "CAN_APP_REJ_CR_REQUEST_BOM":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_APP_REJ_CR_REQUEST_BOM;
                                    break;
                                case "CAN_REASSIGN_RESOURCES":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_REASSIGN_RESOURCES;
                                    break;
                                case "CAN_START_WORKFLOW":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_START_WORKFLOW;
                                    break;
                                case "CAN_BYPASS":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_BYPASS;
                                    break;
                                case "CAN_REDIRECT":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_REDIRECT;
                                    break;
                                case "CAN_RAISE_CHANGE":
                                    lValue = CEnumerator.GrpUserSecUsers2.CAN_RAISE_CHANGE;
                                    break;
                            }
                        }
                        break;
                    // TASKCODE is resolved only at user level here, the reverse of COMPANY and
                    // SQADCHECK, which are group-only. For example, (SEC_GROUP, TASKCODE,
                    // "CAN_VIEW") returns -1.
                    case CEnumerator.Objects.TASKCODE:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_USER)
                        {
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.UserSecTaskCode.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.UserSecTaskCode.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.UserSecTaskCode.CAN_DELETE;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.UserSecTaskCode.CAN_VIEW;
                                    break;
                            }
                        }
                        break;
                    // SQADCHECK supports only the four basic names at group level. Its moderator
                    // field exists only in the application section above.
                    case CEnumerator.Objects.SQADCHECK:
                        if (eSecLevel == CEnumerator.SecurityLevel.SEC_GROUP)
                        {
                            switch (sFieldName)
                            {
                                case "CAN_ADD":
                                    lValue = CEnumerator.GrpUserSecSqadCheck.CAN_ADD;
                                    break;
                                case "CAN_EDIT":
                                    lValue = CEnumerator.GrpUserSecSqadCheck.CAN_EDIT;
                                    break;
                                case "CAN_DELETE":
                                    lValue = CEnumerator.GrpUserSecSqadCheck.CAN_DELETE;
                                    break;
                                case "CAN_VIEW":
                                    lValue = CEnumerator.GrpUserSecSqadCheck.CAN_VIEW;
                                    break;
                            }
                        }
                        break;
                }
            }
            finally
            {
                // Leave pairs with the Enter call at the top of the try and runs on both return
                // paths and on every exception thrown inside the try.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                // Clearing the local after Leave drops this method's reference to the helper.
                // Nothing reads it afterwards.
                objDiagnostics = null;
            }
            // Only non-application levels reach this return. It holds -1 unless one of the
            // object-type branches assigned a value.
            return lValue;
        }
    }
}
