--#302 GetNextId of CMaster for a master table: the highest key {0} of table {1} (0 when empty)
SELECT coalesce(max({0}), 0) FROM {1}
