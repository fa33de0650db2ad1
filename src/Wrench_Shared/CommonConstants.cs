namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCustomProperties.9.cs, CTransmittal.6.cs.
    /// </summary>
    public static class CommonConstants
    {
        public const string ApplyClientTimeZone = "ApplyClientTimeZone"; // REVIEW
        public const string CONTACT_DETAIL_USER = "CONTACT_DETAIL_USER";
        public const string OBJECT_TYPE_TR = "OBJECT_TYPE_TR";
        public const string PRIMARY = "PRIMARY";
    }
}
