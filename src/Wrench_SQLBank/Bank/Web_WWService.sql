--#398@CUtility.MessageInterpreterQueries MessageInterpreterQueries: the custom property fields that the mails of object type {0} ({1}) show (none are set up here)
SELECT CAST(NULL AS text) AS FIELD_NAMES WHERE 1 = 0
--#105@CUtility.MessageInterpreterQueries MessageInterpreterQueries: user {0} for the placeholders of a mail ({1}, {2} routing, {3}/{4} its links, {5} custom fields)
SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.EMAIL_ADDRESS FROM USER_MSTR U WHERE U.USER_ID = {0}
