--#246@CUtility.GetControlSettings GetControlSettings: the user whose settings (object type 20) are read ({0} user id)
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID = {0}
