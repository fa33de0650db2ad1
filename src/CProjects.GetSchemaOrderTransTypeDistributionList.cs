using System.Data;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Publics

        /// <summary>
        /// The input shape of AddOrderTransTypeDistributionList under the entry's own name: the schema CProjects.GetSchemaManageTransTypeDistributionList writes as
        /// GetSchemaManageTransTypeDistributionList (INPUT_MAIN and the add and remove tables of users, groups and external contacts).
        /// </summary>
        public DataSet GetSchemaAddOrderTransTypeDistributionList()
        {
            return GetSchemaManageTransTypeDistributionList();
        }

        /// <summary>The input shape of ManageOrderTransTypeDistributionList: GetSchemaManageTransTypeDistributionList.</summary>
        public DataSet GetSchemaManageOrderTransTypeDistributionList()
        {
            return GetSchemaManageTransTypeDistributionList();
        }

        /// <summary>The input shape of RemoveOrderTransTypeDistributionList: GetSchemaManageTransTypeDistributionList.</summary>
        public DataSet GetSchemaRemoveOrderTransTypeDistributionList()
        {
            return GetSchemaManageTransTypeDistributionList();
        }

        #endregion
    }
}
