--#1 GetTaskList: the genealogy level columns of a task's node (alias {0}: GT task, GD document), with the level description when {1} is 1; the fragment is read back as LEVEL
SELECT ', {0}.LEVEL_CODE AS {0}_LEVEL_CODE' || CASE WHEN {1} = 1 THEN ', {0}.LEVEL_DESCRIPTION AS {0}_LEVEL_DESCRIPTION' ELSE '' END AS "LEVEL"
