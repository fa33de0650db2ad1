using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>HierarchicCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum HierarchicCategory
        {
        }

        /// <summary>HierarchyType values as the callers name them; spellings of one name are aliases.</summary>
        public enum HierarchyType
        {
            DOCUMENT = 1,
        }

        /// <summary>HRM groups the enums below.</summary>
        public static class HRM
        {
            /// <summary>MailConfig values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailConfig
            {
                PRIMARY = 1,
            }
        }

        /// <summary>HelpContextIDs: the help topic a message points to (NONE: no topic).</summary>
        public enum HelpContextIDs
        {
            NONE = 0,
        }
    }
}
