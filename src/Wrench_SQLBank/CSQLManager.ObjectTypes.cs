using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_Shared;

namespace Wrench_SQLBank
{
    /// <summary>
    /// Object type codes, time zones, names and filters.
    /// </summary>
    public partial class CSQLManager
    {
        #region Object types

        /// <summary>
        /// The object types whose workflow runs are stored and read under a code of their own, not their member's name: a time
        /// request's TRQ (CTimeSheet.ApproveTimeRequest/.RejectTimeRequest/.27 read it), a change request's DCR (CChangeManagement.CloseCR/.ValidateApproveCR/.ApproveCR), a document's DOC
        /// (CWorkflow.ProcessUpdateRoutingDetails/.CollectInfoForRouting1/.GetWFCommentLogList, CMail.GetMailSendApproveRejectButton, CTransmittal.UpdateCustomerWorkSpace, CUtility.GetProcessReturnValue) and a task's TSK (CTransmittal.UpdateCustomerWorkSpace/.ValidateAttachTransmittalDocs, CWorkflow.CollectInfoForRouting1/.GetWFCommentLogList,
        /// CWorkBreakdownStructure.ValidateRemoveRelatedItem, CUtility.GetProcessReturnValue).
        /// </summary>
        private static readonly Dictionary<Wrench_Shared.CEnumerator.Objects, string> oRunCodes = new Dictionary<Wrench_Shared.CEnumerator.Objects, string>
        {
            { Wrench_Shared.CEnumerator.Objects.TIMEREQUEST, "TRQ" },
            { Wrench_Shared.CEnumerator.Objects.DCR, "DCR" },
            { Wrench_Shared.CEnumerator.Objects.DOCUMENT, "DOC" },
            { Wrench_Shared.CEnumerator.Objects.TASK, "TSK" },
        };

        /// <summary>
        /// The code an object type is stored under in the OBJECT_TYPE text columns: its code in oRunCodes, else the name of its
        /// Wrench_Shared.CEnumerator.Objects member in capitals (the same for every module).
        /// </summary>
        /// <param name="eObject">The object type.</param>
        /// <param name="eModule">The module that stores it.</param>
        public static string GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects eObject, Wrench_Shared.CEnumerator.Modules eModule)
        {
            string sCode;
            if (oRunCodes.TryGetValue(eObject, out sCode))
            {
                return sCode;
            }
            return (Enum.GetName(typeof(Wrench_Shared.CEnumerator.Objects), eObject) ?? ((int)eObject).ToString(CultureInfo.InvariantCulture)).ToUpperInvariant();
        }

        /// <summary>
        /// The object type (its Wrench_Shared.CEnumerator.Objects value) of a code or name, case aside; -1 when the code names none.
        /// </summary>
        public static int GetObjectTypeId(string sCode)
        {
            Wrench_Shared.CEnumerator.Objects eObject;
            string sName = (sCode ?? string.Empty).Trim();
            foreach (KeyValuePair<Wrench_Shared.CEnumerator.Objects, string> oRunCode in oRunCodes)
            {
                if (string.Equals(sName, oRunCode.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return (int)oRunCode.Key;
                }
            }
            if (sName.Length == 0 || sName.All(char.IsDigit) || !Enum.TryParse(sName, true, out eObject))
            {
                return (int)Wrench_Shared.CEnumerator.Objects.None;
            }
            return (int)eObject;
        }

        #endregion

        #region Values

        /// <summary>
        /// Re-writes a date-time text from one time zone into another (yyyy-MM-dd HH:mm:ss); a text that is no date is returned as given.
        /// </summary>
        public static string ConvertTimeZone(string sDateTime, TimeZoneInfo oFrom, TimeZoneInfo oTo)
        {
            DateTime dtValue;
            if (string.IsNullOrWhiteSpace(sDateTime) || !DateTime.TryParse(sDateTime, out dtValue))
            {
                return sDateTime;
            }
            dtValue = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dtValue, DateTimeKind.Unspecified), oFrom ?? TimeZoneInfo.Local, oTo ?? TimeZoneInfo.Local);
            return dtValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text a value stands for in SQL: an enum member gives its name (the column it names), anything else its text.
        /// </summary>
        public static string GetValue(object oValue)
        {
            if (oValue == null)
            {
                return string.Empty;
            }
            return oValue is Enum ? Enum.GetName(oValue.GetType(), oValue) ?? oValue.ToString() : Convert.ToString(oValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The conditions of a parameter set joined with AND ("COLUMN = value AND ..."), its values written as SQL literals,
        /// to be put into a bank query that takes a filter.
        /// </summary>
        public static string GetFilter(DataSet oDataSet)
        {
            return string.Join(" AND ", ParmRows(oDataSet).Select(r =>
                r["FIELD_NAME"] + " " + OperatorText((Wrench_Shared.CEnumerator.DBManager.DBOperators)Convert.ToInt32(r["OPERATOR"])) + " " + Literal(r, null)));
        }

        #endregion
    }
}
