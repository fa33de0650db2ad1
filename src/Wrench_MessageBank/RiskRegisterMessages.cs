namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.UpdateRisk.cs.
    /// </summary>
    public enum RiskRegisterMessages
    {
        E1_UPDATE_RISK = 1,
        E2_RISK_NOT_FOUND = 2,
    }
}
