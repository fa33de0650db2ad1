namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateUpdateCR.cs.
    /// </summary>
    public static class AircraftProject
    {
        public const int OPERATION_INVALID = 1;
        public const int PRJ_FETCH_PRJ_DOC_NOT_FOUND = 2;
    }
}
