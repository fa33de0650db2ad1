/*
 * Carries the inputs of a beta-distribution spread: the alpha and beta shape parameters, a start
 * and end date, the value to distribute and a value to add, and int settings for criteria,
 * interval, type, day and day of week.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Beta Distribution record (Utilities).
    /// </summary>
    [DataContract]
    public class BetaDistribution
    {
        [DataMember]
        public double ALPHA { get; set; }
        [DataMember]
        public double BETA { get; set; }
        [DataMember]
        public int BETA_DISTRIBUTION_CRITERIA { get; set; }
        [DataMember]
        public int BETA_INTERVAL { get; set; }
        [DataMember]
        public int BETA_TYPE { get; set; }
        /// <summary>
        /// DAY and DISTRIBUTION_DATE are the only nullable members; every other member always has a
        /// value, which is 0 or DateTime.MinValue when not set.
        /// </summary>
        [DataMember]
        public int? DAY { get; set; }
        [DataMember]
        public int DAY_OF_WEEK { get; set; }
        [DataMember]
        public DateTime? DISTRIBUTION_DATE { get; set; }
        [DataMember]
        public DateTime END_DATE { get; set; }
        [DataMember]
        public DateTime START_DATE { get; set; }
        [DataMember]
        public decimal VALUE_TO_BE_ADDED { get; set; }
        [DataMember]
        public decimal VALUE_TO_BE_DISTRIBUTED { get; set; }
    }
}
