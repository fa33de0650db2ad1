/*
 * Obtains a numeric identifier from a database counter and prefixes it with the native server id.
 * The enum picks a counter column and, for a few values, a different table. The table, the column
 * and the requested count fill SQL template 1035, which runs outside a transaction. The first cell
 * of the result, minus the count, gives the base number. This base is joined as text with the
 * server id from SYS_CONFIG and a literal "0" separator. A diagnostic timer wraps the whole call
 * and is stopped in finally; each failed step raises NucleusException with its own Project message
 * number.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns the combined id. iIdentifierCount is passed to the counter SQL and is also
        /// subtracted from the value the query returns. Nothing is caught here, so every
        /// NucleusException reaches the caller.
        /// </summary>
        public Int32 GetNextId(CEnumerator.Project.Identifiers eIdentifiers, Int32 iIdentifierCount = 1)
        {
            // The timer is started as the first step of the try and stopped in finally, so failed
            // calls are timed too.
            CDiagnostics  lcldiagTimer    = new CDiagnostics                  (ref moBaton);
            DataTable                     dtblSQLResult    = new DataTable    ();
            List<string>                  lstReplacements  = null;

            String                        sSQL             = String.Empty;
            String                        sSQLIdent        = String.Empty;
            String                        sSQLTable        = String.Empty;

            Int32                         iNextID          = -1;
            Int32                         iFullID          = -1;
            Int32                         iNatServerID     = -1;

            try
            {
                lcldiagTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTimer);

                CDBManager lclsDB = new CDBManager(ref moBaton);

                // A count of zero or less is treated as 1. For example, 0 or -3 both ask for a
                // single id, and the later subtraction then removes exactly 1.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // CONFIG_ORDER is the default table. Only the branches that assign sSQLTable
                // switch to ORDER_COUNTER, SYS_COUNTERS or COUNTERS_ORDER.
                sSQLTable = @"CONFIG_ORDER";

                // Each enum value maps to one counter column. The chain is tested top to bottom
                // and only the first matching branch assigns.
                if (eIdentifiers == CEnumerator.Project.Identifiers.RuleSetsSets)
                {
                    sSQLIdent = @"NEXT_RULE_SET_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Rules)
                {
                    sSQLIdent = @"NEXT_RULE_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OrderDefinitions)
                {
                    sSQLIdent = @"NEXT_ORDER_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Lifecycle)
                {
                    sSQLIdent = @"NEXT_ORD_LCS_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Items)
                {
                    sSQLIdent = @"NEXT_ORD_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.LineItems)
                {
                    sSQLIdent = @"NEXT_ORD_LINE_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Systems)
                {
                    sSQLIdent = @"NEXT_ORD_SYS_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Areas)
                {
                    sSQLIdent = @"NEXT_ORD_AREA_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OperationLog)
                {
                    sSQLIdent = @"NEXT_OPERATION_LOG_ID";
                    sSQLTable = @"ORDER_COUNTER";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.FileMatchings)
                {
                    sSQLIdent = @"NEXT_FILE_MATCHING_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.CustomRules)
                {
                    sSQLIdent = @"NEXT_CUSTOM_RULE_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.ResourceBookings)
                {
                    sSQLIdent = @"NEXT_ORDER_RESOURCE_BOOKING_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.ResourceDistributions)
                {
                    sSQLIdent = @"NEXT_RESOURCE_DISTRIBUTION_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.Groups)
                {
                    sSQLIdent = @"NEXT_ORDER_GROUP_ACTUAL_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.TransMailTemplates)
                {
                    sSQLIdent = @"NEXT_ORDER_TRANS_TYPE_MAIL_TMPL_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.ResourceActuals)
                {
                    sSQLIdent = @"NEXT_ORDER_RESOURCE_ACTUAL_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.StandingOrders)
                {
                    sSQLIdent = @"NEXT_ORDER_GENO_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OrderFilePaths)
                {
                    sSQLIdent = @"NEXT_ORDER_FILE_PATH_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.BlockReserve)
                {
                    sSQLTable = @"SYS_COUNTERS";
                    sSQLIdent = @"BLK_RESERVE_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OrderSpecialisations)
                {
                    sSQLTable = @"COUNTERS_ORDER";
                    sSQLIdent = @"NEXT_ORDER_SPECIALISATION_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OrderIPAddresses)
                {
                    sSQLTable = @"CONFIG_ORDER";
                    sSQLIdent = @"NEXT_ORDER_IP_ADDRESS_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.OrderGroups)
                {
                    sSQLTable = @"COUNTERS_ORDER";
                    sSQLIdent = @"NEXT_ORDER_GROUP_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.BookingCodes)
                {
                    sSQLIdent = @"NEXT_BOOKING_CODE_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.BookingCodeOrigins)
                {
                    sSQLIdent = @"NEXT_BOOKING_CODE_ORIGIN_ID";
                }
                else if (eIdentifiers == CEnumerator.Project.Identifiers.TimelogLockExceptions)
                {
                    sSQLIdent = @"NEXT_TIMELOG_LOCK_EXCEPTION_ID";
                }

                // The template receives the table, the column and the count as text, in this
                // order.
                lstReplacements = new List<string>();
                lstReplacements.Add(sSQLTable);
                lstReplacements.Add(sSQLIdent);
                lstReplacements.Add(iIdentifierCount.ToString());

                // Template 1035 of the Project module is fetched with these replacements applied.
                // The resulting statement is what runs against the counter.
                sSQL            = CSQLManager.GetSQL(CEnumerator.Modules.Project, 1035, lstReplacements);

                dtblSQLResult   = new DataTable();

                // A non-success return code raises message 26. A null or row-less result raises
                // message 32, so the read below always has a row to index.
                if (lclsDB.SQLOutOfTrans(sSQL, ref dtblSQLResult) != CEnumerator.ReturnCode.C_RC_SUCCEEDED)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 26, null, 1));
                }
                else if (dtblSQLResult == null                                      ||
                         dtblSQLResult.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 32, null, 1));
                }

                // Only the first column of the first row is used. If that value does not parse as
                // Int32, TryParse leaves iNextID at 0.
                Int32.TryParse(dtblSQLResult.Rows[0][0].ToString(), out iNextID);

                // Example: a returned 120 with a count of 5 gives a base of 115.
                iNextID -= iIdentifierCount;
                
                // Message 41 is raised if the lookup reports an error or yields a server id of
                // zero or less. Either way, no id is built without a positive server prefix.
                if (lclsDB.GetFieldValue<Int32>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNatServerID, null) == CEnumerator.ReturnCode.C_RC_ERROR ||
                    iNatServerID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 41, null, 1));
                }

                // The id is built as decimal text: server id, then "0", then the base. For
                // example, server 7 and base 115 give "70115", which parses to 70115. If the text
                // exceeds Int32.MaxValue, e.g. "30" + "0" + "1000000000", TryParse yields 0. It
                // also yields 0 if the base is negative: an unparsed counter (0) minus a count of
                // 1 gives "70-1".
                Int32.TryParse(iNatServerID + "0" + iNextID, out iFullID);

                // Those failed parses leave iFullID at 0, so they end here with message 200.
                if (iFullID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 200, null, 1));
                }
            }
            finally
            {
                // This runs on success and on every exception path, so the timer is always
                // stopped.
                lcldiagTimer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopTimer);

                lcldiagTimer    = null;
                dtblSQLResult   = null;
                lstReplacements = null;
            }

            // This line is reached only when no exception was thrown, so the returned value is at
            // least 1.
            return iFullID;
        }
    }
}
