--#17 GetAgeingDays: the ageing days of transmittal type {0}
SELECT AGING_DAYS FROM TYPE_MSTR WHERE TYPE_CODE = '{0}'
