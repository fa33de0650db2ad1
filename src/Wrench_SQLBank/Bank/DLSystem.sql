--#1 GetNextId: takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
