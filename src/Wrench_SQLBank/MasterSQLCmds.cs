namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMaster.UpdateCostCode.cs.
    /// </summary>
    public enum MasterSQLCmds
    {
        GETCOSTCODELIST = 1,
        GETDETAILEDCOSTCODE = 2,
        UPDATECOSTCODE = 3,
        VALIDATECOSTCODE = 30224,
    }
}
