--#1005 ManagePersonalSettings: sets ({0} the SET list) the personal settings of a user ({1} login name)
UPDATE USER_MSTR SET {0} WHERE upper(LOGIN_NAME) = upper('{1}')
--#68 ManagePersonalSettings: the number of the last password a user ({0} login name) was given (0: none)
SELECT isnull(MAX(SL_NO), 0) AS SL_NO FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
--#2001 ManagePersonalSettings: the first of the passwords a user ({0} login name) is remembered by goes
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}') AND SL_NO = 1
--#1006 ManagePersonalSettings: the remembered passwords of a user ({0} login name) move up one place
UPDATE USER_RECENT_PASSWORD SET SL_NO = SL_NO - 1 WHERE upper(LOGIN_NAME) = upper('{0}')
--#1007 ManagePersonalSettings: whether the mails a user ({0} login name) sends are tracked ({1}) and whether he is asked ({2})
INSERT INTO USER_PERSONAL_SETTINGS (LOGIN_NAME, TRACK_MAIL, PROMPT_TRACK_MAIL) VALUES ('{0}', CAST(NULLIF('{1}', '') AS integer), CAST(NULLIF('{2}', '') AS integer))
