using System.Collections.Generic;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for ManageMaster; each inner list of dictionaries becomes one DataTable, and
    /// the first of those is renamed INPUT_MAIN.
    /// </summary>
    public class MasterDataRequest : BaseRequest
    {
        public int Operation { get; set; }/* 1--Insert, 2--Update, 3--Delete*/
        public int MasterId { get; set; }
        public List<List<Dictionary<string, object>>> InputMasterData { get; set; } = new List<List<Dictionary<string, object>>>();
        public MasterConfigParameters masterConfigParameters { get; set; }
    }
}
