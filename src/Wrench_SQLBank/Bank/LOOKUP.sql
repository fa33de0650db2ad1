--#35 validElement: the part groups among a list of system codes ({0}: the quoted codes, comma separated); ValidateManageSystem compares COUNT with the distinct codes given
SELECT COUNT(*) AS "COUNT" FROM PART_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#36 validUOM: the units of measure among a list of codes ({0}: the quoted codes, comma separated)
SELECT COUNT(*) AS "COUNT" FROM UOM_MSTR WHERE UOM_CODE IN ({0})
--#37 validPartID: the parts among a list of part ids ({0}: comma separated)
SELECT COUNT(*) AS "COUNT" FROM PART_MASTER WHERE PART_ID IN ({0})
--#41 the vendors among a list of vendor codes ({0}: the quoted codes, comma separated)
SELECT COUNT(*) AS "COUNT" FROM VENDOR_HDR_MST WHERE VENDOR_CODE IN ({0})
