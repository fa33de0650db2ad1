namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Enumerations

        /// <summary>The FILE_REPLICA table and its columns, read by name (ToString/nameof) when building its SQL.</summary>
        public enum FileReplicaTable
        {
            FILE_REPLICA,
            FILE_ID,
            SERVER_ID,
            FROM_SERVER_ID,
            VAULT_PATH,
            HIT_COUNT,
            LAST_ACCESSED,
            PROCESSED_ON,
            STATUS,
            REMARKS,
        }

        #endregion
    }
}
