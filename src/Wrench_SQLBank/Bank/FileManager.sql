--#1 GET_CHECKOUT_INFO: sets the check-out of a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1049 UpdateAssoFile: updates a file association ({0} set statement, {1} FILE_ASSO_ID)
UPDATE FILE_INFO_ASSO SET {0} WHERE FILE_ASSO_ID = {1}
