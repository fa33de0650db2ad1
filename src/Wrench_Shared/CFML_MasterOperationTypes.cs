namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.RemoveCustomCharMaster.cs.
    /// </summary>
    public static class CFML_MasterOperationTypes
    {
        public const int CHARACTERISTICS = 1;
    }
}
