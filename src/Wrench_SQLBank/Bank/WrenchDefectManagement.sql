--#11 sqlidGetNextCounterId_001: takes {2} numbers from counter {1} of table {0}; answers the counter after them
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
