--#16 GetSystemIds: the systems of a project, against which ValidateUpdateTask checks the system given to a task ({0} ORDER_ID, bound; ORD_SYS_ID is kept)
SELECT * FROM ORDER_SYSTEM WHERE ORDER_ID = {0}::int
--#17 GetAreaCodeIds: the areas of a project, against which ValidateUpdateTask checks the area given to a task ({0} ORDER_ID, bound; ORD_AREA_ID is kept)
SELECT * FROM ORDER_AREA WHERE ORDER_ID = {0}::int
