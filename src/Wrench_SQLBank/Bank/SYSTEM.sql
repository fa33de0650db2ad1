--#8@CChecklist UPDATE_NEXT_IDENTIFIER: reserves {2} ids of a counter and returns the counter after the increment ({0} counter table, {1} counter column, {2} count)
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#9@CCost.26 ManageCommitmentPaymentTermDistribution of CCost (SQLId.S_GET_DATE_FORMAT_PREFERENCE): the date format (without time) that names distributed terms; empty: dd/MM/yyyy
SELECT CUSTOM_DATE_FORMAT_WITH_OUT_TIME FROM SYS_CONFIG
