using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The data-entry types (DATA_ENTRY_TYPES), each saved with the administrator who saved it last.</summary>
    public class CDataEntryTypes : CDBoc
    {
        /// <summary>Every data-entry type, in EntryTypes.</summary>
        public DataEntryTypes GetDataEntryTypes()
        {
            return new DataEntryTypes { EntryTypes = ToList<DataEntryTypes>(Read("SELECT * FROM DATA_ENTRY_TYPES ORDER BY ENTRY_NAME").Tables[0]) };
        }

        /// <summary>A data-entry type, or null.</summary>
        public DataEntryTypes GetDataEntryTypesDetails(int iEntryId)
        {
            return ToObject<DataEntryTypes>(Read("SELECT * FROM DATA_ENTRY_TYPES WHERE ENTRY_ID = {0}", iEntryId).Tables[0]);
        }

        /// <summary>Adds (no ENTRY_ID) or changes a data-entry type as the administrator's: its id, or -1.</summary>
        public int SaveDataEntryTypes(DataEntryTypes oDataEntryTypes, AdminUser objAdminUser)
        {
            return Save("DATA_ENTRY_TYPES", "ENTRY_ID", oDataEntryTypes.ENTRY_ID, false, ("ENTRY_NAME", oDataEntryTypes.ENTRY_NAME), ("IS_ACTIVE", oDataEntryTypes.IS_ACTIVE), ("UPDATED_BY", objAdminUser?.USER_ID), ("UPDATED_ON", System.DateTime.Now));
        }
    }
}
