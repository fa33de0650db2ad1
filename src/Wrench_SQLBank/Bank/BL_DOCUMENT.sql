--#338 the origins a file is shared with, and the origin of the user who shared it ({0} FILE_ID)
SELECT O.FILE_ID, O.ORIGIN_ID, O.SHARE_TYPE, U.ORIGIN_ID AS SHARED_ORIGIN_ID FROM FILE_ORIGIN O LEFT JOIN USER_MSTR U ON U.USER_ID = O.SHARED_BY WHERE O.FILE_ID = {0}
--#355 the origins of the installation
SELECT ORIGIN_ID FROM ORIGIN
