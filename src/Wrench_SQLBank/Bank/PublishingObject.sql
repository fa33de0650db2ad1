--#1 CommonLocation: the common folder drawings' references are kept in ({0} login name)
SELECT COMMON_XREF_LOCATION FROM CONFIG_DOC WHERE {0}::text IS NOT NULL
