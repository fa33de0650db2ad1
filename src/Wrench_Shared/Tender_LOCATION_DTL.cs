namespace Wrench_Shared
{
    /// <summary>
    /// Table TENDER_LOCATION and its column names, as CTender.UpdateTenderProperties.cs reads them.
    /// </summary>
    public static class Tender_LOCATION_DTL
    {
        public const string TABLE_NAME = "TENDER_LOCATION";
        public const string LOCATION_ID = "LOCATION_ID";
        public const string TENDER_ID = "TENDER_ID";
    }
}
