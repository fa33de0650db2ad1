--#1 MakeQueryCreation DocumentQuery: a document search over the documents not deleted; {0} the columns returned, {1} the columns added to the documents (",'' AS TEMP_DOC_NO ...", custom property fields), {2} the joins, {3} the WHERE (it may name the added columns)
SELECT {0} FROM (SELECT * FROM (SELECT DOC_INFO.* {1} FROM (SELECT * FROM DOC_INFO WHERE isnull(IS_DELETED, 0) = 0) DOC_INFO {2}) DOC_INFO {3}) DOC_SEARCH
--#3 MakeFilterCondition LikeGenealogy: the documents under the folder whose genealogy string begins with {0} (escaped as T-SQL LIKE escapes it: [_] and [[])
DOC_INFO.GENO_KEY IN (SELECT G.GENO_KEY FROM GENEALOGY G WHERE G.GENEALOGY_STRING LIKE replace(replace('{0}', '[_]', '\_'), '[[]', '[') || '%')
