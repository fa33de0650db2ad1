--#6 MarkNumbersAsDeleted: marks a generated number of an object type as deleted, so it may be used again ({0} the SET list, {1} the number, {2} object type)
UPDATE AUTO_GEN_STATUS SET {0} WHERE GENERATED_NO = '{1}' AND OBJECT_TYPE = {2}
