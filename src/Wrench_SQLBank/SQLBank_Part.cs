namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPart.ValidateRevisePart.cs.
    /// </summary>
    public static class SQLBank_Part
    {
        public const int DOCUMENT_COMBINATION = 1;
        public const int PART_CONFIGURATION = 2;
        public const int PART_INFO = 3;
    }
}
