namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.GetVendorBidRoomDetails.cs.
    /// </summary>
    public static class GlobalConstants
    {
        public const string EmptyString = "";
    }
}
