namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Column names of the RFI tables, used by their names (ToString()).
    /// </summary>
    public enum RFIColumnNames
    {
        LAST_EDITED_ON,
    }
}
