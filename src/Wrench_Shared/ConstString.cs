namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.GetSchemaManageCorrespondence.cs.
    /// </summary>
    public static class ConstString
    {
        public const char DELIMETER_COMMA = ',';
    }
}
