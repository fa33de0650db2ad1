/*
 * Integer message numbers 1 to 8, one distinct code per name, assigned in the order listed.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by Part.RevisePart.cs.
    /// </summary>
    public static class CBizMsg
    {
        /// <summary>
        /// Each value is written out, so adding a name changes no existing number.
        /// </summary>
        public const int EXCEPTION = 1;
        public const int INACTIVE_PART_CANNOT_MODIFY = 2;
        public const int PART_ALREADY_REFERENCED_BY_REVISION = 3;
        public const int PART_IS_A_PARENT_PART_CANNOT_REPLACE = 4;
        public const int PART_NOT_EXIST = 5;
        public const int REPLACE_FAILED = 6;
        public const int USER_PLANT_AND_PART_PLANT_DIFFERENT = 7;
        public const int WRONG_ATTRIBUTES_PASSED_TO_METHOD = 8;
    }
}
