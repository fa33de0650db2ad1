using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Result of ManageMaster; the base type carries the token and the process details.
    /// </summary>
    public class MasterDataResponse : ProcessResponse
    {
        public int RecordId { get; set; }
        public string StringValue { get; set; }
    }
}
