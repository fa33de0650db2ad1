namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CUtility.ValidateMandatoryAndNonMandatoryFields.cs.
    /// </summary>
    public static class MessageBank_Bizlogic
    {
        public enum CMessages
        {
            FieldEmpty = 1,
            FieldNotNull = 2,
        }
    }
}
