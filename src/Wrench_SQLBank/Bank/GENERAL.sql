--#302 the highest id {0} of table {1} (0 when the table is empty)
SELECT coalesce(MAX({0}), 0) FROM {1}
