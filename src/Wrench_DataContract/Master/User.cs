/*
 * Aggregate that sends one user's data as a single unit. It holds a UserInfo plus lists of groups,
 * plants, projects, project roles, cost details, configs, custom properties and Windows
 * authentication entries, along with a nullable PROCESS_ID. UserRequest carries a list of these
 * with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User record (Master).
    /// </summary>
    [DataContract]
    public class User
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// The element types of customProperty and userConfigs come from the DefectManagement and
        /// Utilities namespaces, so this contract also depends on those types being serializable.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.DefectManagement.CustomPropertyDetails> customProperty { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.Config> userConfigs { get; set; }
        [DataMember]
        public List<UserCostDetail> userCostDetails { get; set; }
        [DataMember]
        public List<UserGroup> userGroup { get; set; }
        [DataMember]
        public UserInfo userInfo { get; set; }
        [DataMember]
        public List<UserPlants> userPlants { get; set; }
        [DataMember]
        public List<UserProjectRole> userProjectRoles { get; set; }
        [DataMember]
        public List<UserProject> userProjects { get; set; }
        [DataMember]
        public List<WindowsAuthenticationList> windowsAuthenticationList { get; set; }
    }
}
