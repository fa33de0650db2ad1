--#8 ValidatePackageProperties: how many of the users {0} (a list of quoted login names) exist
SELECT COUNT(*) AS CNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
