namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// The object types a workflow tracking routing mail is written for (the OBJECT_TYPE of
    /// CWorkflow.GetRoutingMessagesBulk's INPUT_MAIN); each picks its own mail template.
    /// </summary>
    public enum WorkflowTrackingWrenchObjectType
    {
        MM = 1,
        MT = 2,
        ST = 3,
    }
}
