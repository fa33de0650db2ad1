namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.GetSchemaManageCorrespondence.cs.
    /// </summary>
    public static class ConstInt
    {
        public const string MIN_TABLE_POSITION = "MIN_TABLE_POSITION";
        public const int VITAL_VALUE_ONE = 1;
        public const int VITAL_VALUE_ZERO = 0;
    }
}
