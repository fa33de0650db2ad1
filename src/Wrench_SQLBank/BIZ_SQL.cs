/*
 * Auto-number query numbers 1 to 8, in listed order; a member is cast to int where a query number
 * is wanted.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.UpdateNumberGenerationStatus.cs.
    /// </summary>
    public enum BIZ_SQL
    {
        AUTO_GEN_STATUS = 1,
        AUTO_GEN_STATUS_AND_BLOCKID_DETAILS = 2,
        AUTO_GEN_STATUS__UPDATE_IS_USED = 3,
        BLOCK_DETAILS = 4,
        BLOCK_DETAILS_N_LINKS = 5,
        GET_AUTO_NUMBER_PREDEFINED_TABLE_VALUEID = 6,
        GET_AUTO_NUMBER_TABLE_NAMES = 7,
        UPDATE_AUTO_GEN_STATUS_USING_WRENCH_BLOCK = 8,
    }
}
