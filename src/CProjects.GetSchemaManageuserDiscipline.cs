using System.Data;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Publics

        /// <summary>
        /// The input shape of ManageuserDiscipline under the entry's own name: the schema CProjects.ManageMeetingBoard writes as
        /// GetSchemaManageUserDisciplie (INPUT_MAIN, ADD_USER_DISCIPLINE, REMOVE_USER_DISCIPLINE).
        /// </summary>
        public DataSet GetSchemaManageuserDiscipline()
        {
            return GetSchemaManageUserDisciplie();
        }

        #endregion
    }
}
