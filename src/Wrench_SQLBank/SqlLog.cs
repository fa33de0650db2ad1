namespace Wrench_SQLBank
{
    /// <summary>SQL bank numbers of the Log module (Bank/Log.sql).</summary>
    public enum SqlLog
    {
        spsLogHeaderSettingTableNames = 1,
    }
}
