using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Yearn values as the callers name them; spellings of one name are aliases.</summary>
        public enum Yearn
        {
            Yes = 1,
        }

        /// <summary>YES_NO values as the callers name them; spellings of one name are aliases.</summary>
        public enum YES_NO
        {
            Yes = 1,
        }

        /// <summary>YESNO values as the callers name them; spellings of one name are aliases.</summary>
        public enum YESNO
        {
            // CProjects.CreateProject reads the same CONFIG_ORDER.AUTO_ADD_USER_ROLE as 1 for yes; CTransmittal.cs IS_DOCUMENTTASK too.
            No = 0,
            YES = 1,
            Yes = YES,
        }

        /// <summary>YesNo values as the callers name them; spellings of one name are aliases.</summary>
        public enum YesNo
        {
            No = 0,
            YES = 1,
            Yes = YES,
        }

        /// <summary>YesNoFlag values as the callers name them; spellings of one name are aliases.</summary>
        public enum YesNoFlag
        {
            NO = 0,
            Yes = 1,
            No = NO,
        }

        /// <summary>YesNoSYN values as the callers name them; spellings of one name are aliases.</summary>
        public enum YesNoSYN
        {
            YES = 1,
        }

        /// <summary>YesNoVoyage groups the enums below.</summary>
        public static class YesNoVoyage
        {
            /// <summary>QuotationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum QuotationStatus
            {
                QT_CLOSE = 1,
            }
        }

        /// <summary>YesOrNo values as the callers name them; spellings of one name are aliases.</summary>
        public enum YesOrNo
        {
            NO = 0,
            No = NO,
            Yes = 1,
        }
    }
}
