namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the queries of the personal folder management and common banks (CPersonalFolder.ValidateLinkPersonalFolderCustomCharacteristic.cs).
    /// </summary>
    public static class CSQLCodeMapping
    {
        #region Enumerations

        /// <summary>Queries of the PERSONAL_FOLDER_MANAGEMENT bank.</summary>
        public enum PERSONAL_FOLDER_MANAGEMENT
        {
            ValidatePersonalFolderID = 1,
            ValidateDefaultFolder = 2,
            DeLink_PersonalFolder_LOV = 3,
            ValidatePersonalFolderHide = 4,
        }

        /// <summary>Queries of the COMMON bank.</summary>
        public enum COMMON
        {
            ValidateLOV = 30212,
        }

        #endregion
    }
}
