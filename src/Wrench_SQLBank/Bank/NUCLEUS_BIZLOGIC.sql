--#1 IUD_GET_DEFAULT_MASTER_DATA: the value list of a pre-defined block {0} from value-list id {1} on, numbered ROW_NO from 1 in id order (GetNextAutoNumber passes the id after the highest one given, whose list it reads from row 1, or from its start position when none is given yet, and 0 for the whole list, where ROW_NO is the position it compares with END_NO)
SELECT CAST(ROW_NUMBER() OVER (ORDER BY BLOCK_LOV_ID) AS integer) AS ROW_NO, BLOCK_LOV_ID, LOV_VALUE FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0} AND BLOCK_LOV_ID >= {1}
--#2 TRANSL_GETNEXTAUTONUMBER: the highest value block {1} of template {0} has given from start number {2} on; {3} the caller's " AND ..." conditions (dependent values, reservation)
SELECT CAST(MAX(CAST(VALUE AS integer)) AS varchar) AS VALUE FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} AND CAST(VALUE AS integer) >= {2} {3}
--#3 TRANSL_GETNEXTAUTONUMBERUNUSED: as #2, but the value before the lowest value given and not used yet, so that it is given again
SELECT CAST(MIN(CAST(VALUE AS integer)) - 1 AS varchar) AS VALUE FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} AND CAST(VALUE AS integer) >= {2} AND isnull(IS_USED, 0) <> 1 {3}
--#4 TRANSL_GETNEXTAUTONUMBER_BY_FILL_BLANK: the first value after {2} that block {1} of template {0} has not given yet; {3} the dependent values
SELECT CAST(MIN(CAST(A.VALUE AS integer)) + 1 AS varchar) AS VALUE FROM NGEN_AUTO_VALUE A WHERE A.TEMPLATE_ID = {0} AND A.BLOCK_ID = {1} AND CAST(A.VALUE AS integer) >= {2} {3}
AND NOT EXISTS (SELECT 1 FROM NGEN_AUTO_VALUE B WHERE B.TEMPLATE_ID = A.TEMPLATE_ID AND B.BLOCK_ID = A.BLOCK_ID AND CAST(B.VALUE AS integer) = CAST(A.VALUE AS integer) + 1)
--#5 TRANSL_GETNEXTAUTONUMBER_BY_VALUE: value {2} of block {1} of template {0} when it was given and is not used, so that it is given again; {3} the caller's conditions
SELECT VALUE FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} AND CAST(VALUE AS integer) = {2} AND isnull(IS_USED, 0) <> 1 {3}
--#6 TRANSL_GETNEXTAUTONUMBER_BY_VALUE_NODEP: value {2} of block {1} of template {0} when it was given under any reservation; {3} the dependent values
SELECT VALUE FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} AND CAST(VALUE AS integer) = {2} {3}
--#7 TRANSL_LOADPROCESSBLKSBYID: the blocks of template {0} with their number ranges
SELECT D.TEMPLATE_ID, D.BLOCK_ID, B.BLOCK_TYPE, B.DATA_TYPE, B.LENGTH, D.START_NO, D.END_NO, D.NEXT_NO, D.IS_INDEPENDENT
FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_BLOCK_MASTER B ON B.BLOCK_ID = D.BLOCK_ID WHERE D.TEMPLATE_ID = {0}
