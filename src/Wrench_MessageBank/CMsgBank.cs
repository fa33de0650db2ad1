namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMaster.69.cs.
    /// </summary>
    public static class CMsgBank
    {
        public enum eMaster
        {
            eInvalidOriginType = 1,
        }
        public enum eVendor
        {
            eInvalidVendorRegID = 1,
        }
    }
}
