--#1 MakeFilterCondition DocGeneaAsciation: the Folder criterion without an operator, the rows whose genealogy string {1} (GENEALOGY_STRING or DOC_GENEALOGY_STRING) begins with {0}, the value as typed (escaped as T-SQL LIKE escapes it: [_] and [[]), as CDocument.SearchDocument's Folder criterion (DMS #3) matches
{1} LIKE replace(replace('{0}', '[_]', '\_'), '[[]', '[') || '%'
