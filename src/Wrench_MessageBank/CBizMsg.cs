namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by Part.RevisePart.cs.
    /// </summary>
    public static class CBizMsg
    {
        public const int EXCEPTION = 1;
        public const string INACTIVE_PART_CANNOT_MODIFY = "INACTIVE_PART_CANNOT_MODIFY";
        public const string PART_ALREADY_REFERENCED_BY_REVISION = "PART_ALREADY_REFERENCED_BY_REVISION";
        public const string PART_IS_A_PARENT_PART_CANNOT_REPLACE = "PART_IS_A_PARENT_PART_CANNOT_REPLACE";
        public const string PART_NOT_EXIST = "PART_NOT_EXIST";
        public const int REPLACE_FAILED = 2;
        public const int USER_PLANT_AND_PART_PLANT_DIFFERENT = 3;
        public const string WRONG_ATTRIBUTES_PASSED_TO_METHOD = "WRONG_ATTRIBUTES_PASSED_TO_METHOD";
    }
}
