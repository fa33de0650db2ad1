namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster_CustomCharClassMaster.cs.
    /// </summary>
    public static class CustomCharacteristics
    {
        public const int CUSTOMCHARACTCLASST_GET = 1;
        public const int CustomCharacteristicClass = (int)CEnumerator.Modules.CustomCharacteristics;
    }
}
