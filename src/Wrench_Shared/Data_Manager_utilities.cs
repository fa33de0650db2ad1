namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.17.cs.
    /// </summary>
    public static class Data_Manager_utilities
    {
        public static class Queries
        {
            public const int DOC_COLLAB_DOC_OPTFIELDS_GET_OPT = 1;
        }
    }
}
