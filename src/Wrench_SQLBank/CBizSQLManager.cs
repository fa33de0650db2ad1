namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.CreateLOV.cs.
    /// </summary>
    public static class CBizSQLManager
    {
        public enum Indices
        {
            NUM_GET_DOMAIN_SINGLE_BLOCK_DEPENDENCIES = 1,
            NUM_GET_DOMAIN_SINGLE_BLOCK_DETAILS = 2,
            NUM_GET_DOMAIN_LOV_VALUE_COUNT = 3,
        }
    }
}
