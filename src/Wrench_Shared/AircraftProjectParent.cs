namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateUpdateCR.cs.
    /// </summary>
    public static class AircraftProjectParent
    {
        public const int PRJ_FETCH_PRJ_NOT_FOUND = 1;
    }
}
