--#236 GetCustomCharMasterDetails: the characteristics of the ids {0} (a comma list)
SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME, C.DATA_TYPE, C.FIELD_SIZE, C.DECIMAL_SIZE, C.IS_MANDATORY, C.LOV_TYPE AS CHAR_TYPE, C.DEFAULT_VALUE, C.QUERY
FROM CUSTOM_CHAR_MSTR C WHERE C.CHAR_ID IN ({0}) ORDER BY C.CHAR_ID
--#156 the kinds of value a characteristic holds (CEnumerator.DBManager.DataTypes)
SELECT DATA_TYPE, DATA_TYPE_NAME FROM (VALUES (0, 'Decimal'), (1, 'Text'), (2, 'Integer'), (3, 'Date and time')) AS T (DATA_TYPE, DATA_TYPE_NAME) ORDER BY DATA_TYPE
--#157 the ways a characteristic takes its values: entered, from a query, from a list
SELECT CHAR_TYPE, CHAR_TYPE_NAME FROM (VALUES (1, 'Entered'), (2, 'From a query'), (3, 'From a list')) AS T (CHAR_TYPE, CHAR_TYPE_NAME) ORDER BY CHAR_TYPE
--#144 GetCustomCharMasterList: the characteristics, {0} the caller's " AND (<condition>)"
SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME, C.DATA_TYPE, C.FIELD_SIZE, C.DECIMAL_SIZE, C.IS_MANDATORY, C.LOV_TYPE AS CHAR_TYPE, C.DEFAULT_VALUE, C.QUERY
FROM CUSTOM_CHAR_MSTR C WHERE 1 = 1 {0} ORDER BY C.CHAR_NAME
--#137 RemoveCustomCharMaster: characteristic {0} and its field
SELECT CHAR_ID, CHAR_NAME, FIELD_NAME FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}
--#309 ValidateRemoveCustomCharMaster: the object types whose classes hold the characteristic of field {0}
SELECT DISTINCT L.OBJ_TYPE AS OBJECT_TYPE FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR C ON C.CLASS_ID = L.CLASS_ID
    JOIN CUSTOM_CHAR_MSTR M ON M.CHAR_ID = C.CHAR_ID WHERE M.FIELD_NAME = '{0}'
--#138 ValidateRemoveCustomCharMaster: the values kept for field {0} in table {1} (an empty text, as a copied or inherited empty field keeps, is none)
SELECT COUNT(*) AS CNT FROM {1} T WHERE NULLIF(to_jsonb(T) ->> lower('{0}'), '') IS NOT NULL
--#2037 RemoveCustomCharMaster: characteristic {0} leaves its classes and the object types that had it as a field (CUSTOM_OBJECT_TYPE_CHAR_LINK, which a new characteristic of the id freed would else find)
WITH T AS (DELETE FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE CHAR_ID = {0}) DELETE FROM CUSTOM_CLASS_CHAR_MSTR WHERE CHAR_ID = {0}
--#139 RemoveCustomCharMaster: the constraints (NAME) on field {1} of table {0}
SELECT CON.CONNAME AS NAME FROM pg_constraint CON JOIN pg_class T ON T.oid = CON.conrelid
    JOIN pg_attribute A ON A.attrelid = T.oid AND A.attnum = ANY (CON.conkey) WHERE T.relname = lower('{0}') AND A.attname = lower('{1}')
--#4002 RemoveCustomCharMaster: constraint {1} of table {0}
ALTER TABLE {0} DROP CONSTRAINT IF EXISTS {1}
--#4001 RemoveCustomCharMaster: field {0} of table {1}; where {1} is the view over the object types' custom tables (CUSTOM_OBJECT_CHAR_DETAILS(_REV), ModifyCustomObjectView), the field goes from each table it joins and the view stands again without it
DO $$ DECLARE sView text := lower('{1}'); sField text := lower('{0}'); sDef text; oTable record; BEGIN
    IF EXISTS (SELECT 1 FROM information_schema.views WHERE table_name = sView) THEN
        sDef := pg_get_viewdef(sView::regclass);
        EXECUTE format('DROP VIEW %I', sView);
        FOR oTable IN SELECT DISTINCT C.table_name FROM information_schema.columns C WHERE C.column_name = sField AND C.table_name IN (SELECT lower(T) FROM regexp_matches(sDef, '\mFROM\s+(\w+)', 'gi') AS M(A), unnest(M.A) AS T) LOOP
            EXECUTE format('ALTER TABLE %I DROP COLUMN %I', oTable.table_name, sField);
        END LOOP;
        EXECUTE format('CREATE VIEW %I AS %s', sView, regexp_replace(sDef, ',\s*(NULL(::[a-z ]+(\([0-9, ]+\))?)?\s+AS\s+|\w+\.)' || sField || '(?=\s*,|\s+FROM\M)', '', 'gi'));
    ELSE
        EXECUTE format('ALTER TABLE IF EXISTS %I DROP COLUMN IF EXISTS %I', sView, sField);
    END IF;
END $$
--#2038 RemoveCustomCharMaster: the characteristic of field {0} ({1} the table of its values)
DELETE FROM CUSTOM_CHAR_MSTR WHERE FIELD_NAME = '{0}'
