--#1011 UpdatePackage: records the package number as the last one generated for its type in the project ({0} the SET list, {1} ORDER_ID, {2} the package type, {3} the number's template)
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}' AND coalesce(NUM_TEMPLATE_ID, -1) = {3}
