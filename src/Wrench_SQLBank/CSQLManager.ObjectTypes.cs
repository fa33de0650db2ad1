using System;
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

        /// <summary>The code a time request's workflow run is stored and read under (CTimeSheet.24/.25/.27 read "TRQ").</summary>
        private const string sTimeRequestCode = "TRQ";

        /// <summary>The code a change request's workflow run is stored and read under (CChangeManagement.5/.17/.18 read "DCR").</summary>
        private const string sChangeRequestCode = "DCR";

        /// <summary>The code a document's workflow run is stored and read under (CWorkflow.31/.55/.56, CMail.15, CTransmittal.18, CUtility.24 read "DOC").</summary>
        private const string sDocumentCode = "DOC";

        /// <summary>The code a task's workflow run is stored and read under (CTransmittal.18/.23, CWorkflow.55/.56, CWorkBreakdownStructure.55, CUtility.24 read "TSK").</summary>
        private const string sTaskCode = "TSK";

        /// <summary>
        /// The code an object type is stored under in the OBJECT_TYPE text columns: the name of its
        /// Wrench_Shared.CEnumerator.Objects member in capitals (the same for every module); a time request's is
        /// TRQ (sTimeRequestCode), the code CTimeSheet reads its workflow runs by, a change request's DCR (sChangeRequestCode), a document's DOC (sDocumentCode) and a task's TSK (sTaskCode).
        /// </summary>
        /// <param name="eObject">The object type.</param>
        /// <param name="eModule">The module that stores it.</param>
        public static string GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects eObject, Wrench_Shared.CEnumerator.Modules eModule)
        {
            if (eObject == Wrench_Shared.CEnumerator.Objects.TIMEREQUEST)
            {
                return sTimeRequestCode;
            }
            if (eObject == Wrench_Shared.CEnumerator.Objects.DCR)
            {
                return sChangeRequestCode;
            }
            if (eObject == Wrench_Shared.CEnumerator.Objects.DOCUMENT)
            {
                return sDocumentCode;
            }
            if (eObject == Wrench_Shared.CEnumerator.Objects.TASK)
            {
                return sTaskCode;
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
            if (string.Equals(sName, sTimeRequestCode, StringComparison.OrdinalIgnoreCase))
            {
                return (int)Wrench_Shared.CEnumerator.Objects.TIMEREQUEST;
            }
            if (string.Equals(sName, sTaskCode, StringComparison.OrdinalIgnoreCase))
            {
                return (int)Wrench_Shared.CEnumerator.Objects.TASK;
            }
            if (sName.Length == 0 || sName.All(char.IsDigit) || !Enum.TryParse(sName, true, out eObject))
            {
                return -1;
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
