namespace Wrench_Shared
{
    /// <summary>
    /// Table TENDER_SPECIALISATION and its column names, as CTender.UpdateTenderProperties.cs reads them.
    /// </summary>
    public static class Tender_SPECIALISATION_DTL
    {
        public const string TABLE_NAME = "TENDER_SPECIALISATION";
        public const string SPECIALISATION_ID = "SPECIALISATION_ID";
        public const string TENDER_ID = "TENDER_ID";
    }
}
