/*
 * Six integer codes numbered 1 to 6 with no gaps or repeats. Because they are const, each caller
 * holds a copy of the number, so a changed value reaches a caller only after that caller is
 * rebuilt.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageProjectReference.cs.
    /// </summary>
    public static class Alerts
    {
        public const int NO_RECORDSFOUND = 1;
        public const int VALIDATION_CYCLICAL_REFERENCE = 2;
        public const int VALIDATION_INPUT_DATASET_NO_TABLES = 3;
        public const int VALIDATION_INPUT_DATASET_NULL = 4;
        public const int VALIDATION_REFERENCED_ORDERS_INVALID_STAGE = 5;
        public const int VALIDATION_UNIQUE_KEY_VIOLATION = 6;
    }
}
