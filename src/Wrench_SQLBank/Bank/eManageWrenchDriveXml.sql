--#82 ManageWrenchDriveCheckOutXml: whether the check-out list of server {0} is to be written again
SELECT SERVER_ID, DOC_DIRTY FROM SERVER_MST WHERE SERVER_ID = {0}
--#83 ManageWrenchDriveCheckOutXml: the drive folder shared by each server
SELECT SERVER_ID, WRENCH_DRIVE_SHARED_PATH, WRENCH_DRIVE_LETTER FROM SERVER_MST WHERE WRENCH_DRIVE_SHARED_PATH IS NOT NULL
--#107 ManageWrenchDriveCheckOutXml: file {0} when its check-out state is {1}, as text (it is merged into the list read back from Checkout.xml, whose columns are text)
SELECT CAST(FILE_ID AS varchar) AS FILE_ID, ORIGINAL_F_NAME, VAULT_PATH, COUT_BY, CAST(COUT_ON AS varchar) AS COUT_ON FROM FILE_INDEX WHERE FILE_ID = {0} AND IS_CHECKEDOUT = {1}
--#108 ManageWrenchDriveCheckOutXml: the files whose check-out state is {0}
SELECT FILE_ID, ORIGINAL_F_NAME, VAULT_PATH, COUT_BY, COUT_ON FROM FILE_INDEX WHERE IS_CHECKEDOUT = {0} ORDER BY FILE_ID
--#1007 ManageWrenchDriveCheckOutXml: server {0} is marked {1} (0: its check-out list is written)
UPDATE SERVER_MST SET DOC_DIRTY = {1} WHERE SERVER_ID = {0}
