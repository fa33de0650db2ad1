--#1 CHECK_IF_PATTERN_EXISTS: the numbering blocks whose value is mapped from a property ({0}) of the object
SELECT DISTINCT BLOCK_ID AS PROPERTY_ID FROM NGEN_TEMPLATE_DETAILS WHERE MAPPING_FIELD = '{0}'
