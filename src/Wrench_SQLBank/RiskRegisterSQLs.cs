namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.UpdateRisk.cs.
    /// </summary>
    public enum RiskRegisterSQLs
    {
        UPDATE_RISK_REGISTER = 1,
    }
}
