namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Robos

        /// <summary>
        /// Numbers of the Robos (workflow robot) queries in the Workflow SQL bank.
        /// </summary>
        public enum Robos
        {
            /// <summary>Robos instances of a run and stage ({0} run id, {1} stage id), with their ROBOS_DETAILS.</summary>
            RobosInstancesCount = 9101,

            /// <summary>Declared input parameters of a Robos ({0} Robos id): PARAM_NAME, ROBOS_ID, PARAM_ID.</summary>
            GetRobosInputs = 9102,
        }

        #endregion Robos
    }
}
