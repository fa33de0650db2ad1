namespace Wrench_DataContract.JointMeasurementSheet
{
    /// <summary>
    /// Status of a joint measurement sheet (JMS_HDR.JMS_STATUS), in the order a sheet passes through them.
    /// </summary>
    public enum JMSStatus
    {
        NEW = 1,
        SAVED = 2,
        Submitted = 3,
        Approved = 4,
        POSTED = 5,
    }
}
