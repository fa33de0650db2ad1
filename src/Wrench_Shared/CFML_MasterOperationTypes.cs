namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.48.cs.
    /// </summary>
    public static class CFML_MasterOperationTypes
    {
        public const int CHARACTERISTICS = 1;
    }
}
