namespace PelvaNix
{
    public partial class CDocument
    {
        #region Replication names

        /// <summary>Tables the file replication reads (CDocument.ProcessReplicationRequests.cs, by name).</summary>
        public static class TableNames
        {
            public const string DENY_REPLICATION_SERVER = "DENY_REPLICATION_SERVER";
            public const string SERVER_MST = "SERVER_MST";
            public const string DOC_INFO = "DOC_INFO";
        }

        /// <summary>Numbers of the DOC_PROCESSING queries of the file replication.</summary>
        public enum DocumentQueries
        {
            GET_REPLCATION_SERVERS = 1,
            UPDATE_ORDR_REPL_INFO = 2,
            GET_RELATED_PARENT_DOCUMENT = 3,
            GET_REPLICATION_SERVERS = 4,
            GET_ALL_CHILD_SERVERS = 5,
        }

        #endregion

        #region Document types

        /// <summary>Document types (DOC_TYPE) as CDocument.ValidateDataAddDocument.cs names them; the numbers of CEnumerator.Document.DocumentType.</summary>
        public enum Doc_Type
        {
            CORRESPONDENCE = Wrench_Shared.CEnumerator.Document.DocumentType.CORRESPONDENCE,
        }

        #endregion
    }
}
