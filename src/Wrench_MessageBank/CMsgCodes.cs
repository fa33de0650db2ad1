namespace Wrench_MessageBank
{
    /// <summary>
    /// Message numbers of the vendor-management message bank read by the prequalification checks.
    /// </summary>
    public static class CMsgCodes
    {
        public const int ERR_VENDORMNGT_UPD_INVALID_PREQ_EVALTEMPLATEPROPERTYID = 101;
        public const int ERR_VENDORMNGT_UPD_CANNOT_BLANK = 102;
        public const int ERR_VENDORMNGT_UPD_LOCATION_PROPERTY_SELECT = 103;
        public const int ERR_VENDORMNGT_UPD_SPECIALIZATION_PROPERTY_SELECT = 104;
        public const int ERR_VENDORMNGT_UPD_VERIFY_PREQ_EVALTP_PROPERTIES_EXISTS = 105;
    }
}
