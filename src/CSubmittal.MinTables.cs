namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region Constants

        /// <summary>Tables an input must hold for each submittal action (the ones its validation requires; optional tables not counted).</summary>
        private const int cnMIN_TABLES_IN_INPUT_DATASET_CREATE_SUBMITTAL = 3;          // INPUT_MAIN, recipients, files (custom properties optional)
        private const int cnMIN_TABLES_IN_INPUT_DATASET_ATTACH_SUBMITTAL_FILES = 2;    // INPUT_MAIN, files to add
        private const int cnMIN_TABLES_IN_INPUT_DATASET_SUBMIT_SUBMITTAL = 1;          // INPUT_MAIN
        private const int cnMIN_TABLES_IN_INPUT_DATASET_COMPLETE_SUBMITTAL = 1;        // INPUT_MAIN
        private const int cnMIN_TABLES_IN_INPUT_DATASET_REGISTER_SUBMITTAL_FILES = 1;  // INPUT_MAIN
        private const int cnMIN_TABLES_IN_INPUT_DATASET_UPDATE_SUBMITTAL_FILES = 2;    // INPUT_MAIN, files to update
        private const int cnMIN_TABLES_IN_INPUT_DATASET_DETACH_SUBMITTAL_FILES = 2;    // INPUT_MAIN, files to detach

        #endregion
    }
}
