--#137 the deepest system level a project system can take: the highest n of the LEVEL_n columns ORDER_SYSTEM has, -1 when none (ManageSystemLevel adds LEVEL_n/LEVEL_DESC_n for a deeper level)
SELECT coalesce(max(substring(column_name from 7)::int), -1) AS "MAX_LEVEL" FROM information_schema.columns WHERE table_name = 'order_system' AND column_name ~ '^level_[0-9]+$'
--#138 a project system with the codes of its levels ({0} ORD_SYS_ID, the parent of the system being added)
SELECT * FROM ORDER_SYSTEM WHERE ORD_SYS_ID = {0}
--#1029 changes the level codes of a project system ({0} the SET list, {1} ORD_SYS_ID)
UPDATE ORDER_SYSTEM SET {0} WHERE ORD_SYS_ID = {1}
