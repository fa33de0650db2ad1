using Wrench_Shared;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Specialisation names

        /// <summary>
        /// Module, message, SQL bank and parameter names read by GetOrderSpecialisationDetails (CProjects.GetOrderSpecialisationDetails.cs).
        /// </summary>
        private static class ct
        {
            public const CEnumerator.Modules WRENCHMODULE_PROJECTS = CEnumerator.Modules.PROJECTS;
            public const CEnumerator.MessageType MSGTYPE_ERROR = CEnumerator.MessageType.Error;
            public const CEnumerator.MessageType ALERT = CEnumerator.MessageType.Alert;
            public const CEnumerator.ReturnCode ERROR = CEnumerator.ReturnCode.Failure;
            public const CEnumerator.ReturnCode OK = CEnumerator.ReturnCode.Success;
            public const CEnumerator.DBManager.DataTypes CHAR = CEnumerator.DBManager.DataTypes.String;
            public const CEnumerator.DBManager.DBOperators EQUAL = CEnumerator.DBManager.DBOperators.Equal;
            /// <summary>Specialisation headers of the given ids ({0}: the id list).</summary>
            public const int WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_DETAILS = 9101;
            /// <summary>Attachments of the specialisations.</summary>
            public const int WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_ATTACHMENTS = 9102;
            /// <summary>Resources of the specialisations.</summary>
            public const int WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_RESOURCES = 9103;
            /// <summary>Areas of the specialisations.</summary>
            public const int WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_AREAS = 9104;
            /// <summary>Areas of the specialisations, of all services.</summary>
            public const int WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_AREAS_ALL_SERVICES = 9105;
        }

        #endregion
    }
}
