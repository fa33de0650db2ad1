using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The groups (roles) (USER_GROUP_MSTR).</summary>
    public class CGroups : CDBoc
    {
        /// <summary>Every row of the groups (roles).</summary>
        public DataSet GetGroupsData()
        {
            return Read("SELECT * FROM USER_GROUP_MSTR ORDER BY GROUP_NAME");
        }

        /// <summary>One row of the groups (roles), or null.</summary>
        public Groups GetGroupsDetails(int iGroupCode)
        {
            return ToObject<Groups>(Read("SELECT * FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}", iGroupCode).Tables[0]);
        }

        /// <summary>Adds (no GROUP_CODE) or changes a row of the groups (roles): its GROUP_CODE, or -1.</summary>
        public int SaveGroups(Groups oGroups)
        {
            return Save("USER_GROUP_MSTR", "GROUP_CODE", oGroups.GROUP_CODE, false, ("GROUP_NAME", oGroups.GROUP_NAME), ("GROUP_DESC", oGroups.GROUP_DESC), ("IS_ACTIVE", oGroups.IS_ACTIVE));
        }
    }
}
