--#1 CUSTOMCHARACTCLASST_GET: the classes; GetCustomCharClassList gives {0} "=" and {1} a class id, or ">" and 0 for all, RemoveCustomCharClassMaster gives {0} the class id alone
SELECT CLASS_ID, CLASS_NAME, INHERIT_ON_REVISE FROM CUSTOM_CLASS_MSTR
WHERE '{0}' = '>' OR ('{0}' = '=' AND CLASS_ID::text = '{1}') OR CLASS_ID::text = '{0}'
ORDER BY CLASS_NAME
