namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.EnterBidRoom.cs.
    /// </summary>
    public static class CTenderEnumerator
    {
        /// <summary>The IS_LIVE state of a reverse-auction session.</summary>
        public enum LiveStatuses
        {
            DNOTSTARTED = 0,
            DBEGAN = 1,
        }
    }
}
