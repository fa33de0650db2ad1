--#8@CChecklist UPDATE_NEXT_IDENTIFIER: reserves {2} ids of a counter and returns the counter after the increment ({0} counter table, {1} counter column, {2} count)
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
