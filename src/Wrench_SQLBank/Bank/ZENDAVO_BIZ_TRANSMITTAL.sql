--#5 ValidateTransmittalProperties (ZENDAVO_SQL_GET_TRANSMITTALS_FILE_COUNT): how many of the files to attach ({0}, a list of quoted file ids) exist
SELECT COUNT(*) AS FILE_COUNT FROM FILE_INDEX WHERE FILE_ID IN ({0})
