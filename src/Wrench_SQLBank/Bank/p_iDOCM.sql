--#106 the project configuration row
SELECT * FROM CONFIG_ORDER
