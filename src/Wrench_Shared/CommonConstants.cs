namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCustomProperties.9.cs, CTransmittal.6.cs.
    /// </summary>
    public static class CommonConstants
    {
        public const bool ApplyClientTimeZone = true;
        public const string CONTACT_DETAIL_USER = "CONTACT_DETAIL_USER";
        public const int OBJECT_TYPE_TR = (int)CEnumerator.Objects.Transmittal;
        public const int PRIMARY = 1;
    }
}
