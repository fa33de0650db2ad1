using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Enumerations

        /// <summary>Kinds of server a file lives on (SERVER_MST.SERVER_TYPE, the numbers of CEnumerator.ServerType).</summary>
        public enum ServerTypes
        {
            Satellite = (int)CEnumerator.ServerType.Satellite,
        }

        /// <summary>Kinds of store a document's files are kept in (DOC_TYPE of a file: 1 and 2 the document store, then the exchange server).</summary>
        public enum DocMgmtStructure
        {
            ExchangeServer = 3,
        }

        #endregion
    }
}
