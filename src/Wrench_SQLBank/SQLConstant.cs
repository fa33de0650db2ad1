/*
 * Groups string constants for one personal-folder call: a procedure name, a result column name,
 * parameter names and a parameter value. Being const, each string is compiled into its callers, so
 * a changed value needs them rebuilt.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class SQLConstant
    {
        public static class Instances
        {
            public static class MnfUploadTemplate
            {
                public static class ProcedureNames
                {
                    public const string GetPersonalFolderDef = "GetPersonalFolderDef";
                }
            }
        }
        public static class RowColumnNames
        {
            public static class Folder
            {
                /// <summary>
                /// The value differs from the member name: FolderId in code, FOLDER_ID as the
                /// string.
                /// </summary>
                public const string FolderId = "FOLDER_ID";
            }
        }
        public static class StoredProcedureParameterName
        {
            /// <summary>
            /// These parameter names carry no "@" prefix, and each value equals its member name.
            /// </summary>
            public const string FETCH_MODE = "FETCH_MODE";
            public const string PERSONAL_FOLDER_PROPERTIES = "PERSONAL_FOLDER_PROPERTIES";
            public const string USER_ID = "USER_ID";
        }
        public static class StoredProcedureParameterValue
        {
            public const string AND = "AND";
        }
    }
}
