namespace Wrench_Shared
{
    /// <summary>
    /// Cache names that CTransmittal.GetTransmittalDetails.cs reads through using static.
    /// </summary>
    public static class CCacheManager
    {
        public static class Data_Manager_utilities
        {
            public static class Queries
            {
                public const int DOC_COLLAB_DOC_OPTFIELDS_GET_OPT = 1;
            }
        }
    }
}
