namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMaster.ValidateCreateDLMaster.cs.
    /// </summary>
    public static class SQLConstants
    {
        public static class tableName
        {
            public const string DISTRIBUTION_LIST_MSTR = "DISTRIBUTION_LIST_MSTR";
            public const string GENEALOGY = "GENEALOGY";
            public const string TRANSMITTAL_TYPE_MSTR = "TRANSMITTAL_TYPE_MSTR";
        }

        /// <summary>Numbers of the risk consequence master's queries in the bank of Modules.ADM (CMaster.UpdateRiskConsequence.cs).</summary>
        public enum MasterSql
        {
            GetRiskConsequenceDetails = 1,
            UpdateRiskConsequence = 2,
            CheckExistsRiskConsequenceInLibRiskDetails = 3,
            CheckExistsRiskConsequenceInRefValTab = 4,
            RemoveRiskConsequenceFromLnkCompRisk = 5,
            RemoveRiskConsequence = 6,
        }
    }
}
