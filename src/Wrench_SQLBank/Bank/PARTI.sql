--#16 ValidateAddPartSourceVendorDetails: the vendors among {0} (VENDOR_IDs, comma separated), one row each: origins of the vendor type (ORIGIN 1; ManageOrigin stores an origin's ORIGIN_TYPE there and removes the VENDOR_REGISTRATION of a type 1 origin by VENDOR_ID = ORIGIN_ID)
SELECT ORIGIN_ID AS VENDOR_ID FROM ORIGIN WHERE ORIGIN = 1 AND ORIGIN_ID IN ({0})
--#24 ValidateAddPartSourceVendorDetails: the source vendors part {0} already has
SELECT PART_ID, VENDOR_ID, PRIORITY FROM PART_SOURCE_VENDOR_DETAILS WHERE PART_ID = {0}
--#2007 DeletePartSourceVendor: vendor {1} taken off as a source of part {0}
DELETE FROM PART_SOURCE_VENDOR_DETAILS WHERE PART_ID = {0} AND VENDOR_ID = {1}
