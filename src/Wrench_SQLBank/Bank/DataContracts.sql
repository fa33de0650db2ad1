--#96 CreatePDFRequest: the server and the uploader of file {0}
SELECT SERVER_ID, LOGIN_NAME FROM FILE_INDEX WHERE FILE_ID = {0}
--#1007 CreatePDFRequest: the PDF creation status of file {1} is reset ({0} set statement)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
