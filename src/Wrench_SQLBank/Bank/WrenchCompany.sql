--#1 RePublishTender (GetVendorListFromOriginId): the vendors (origins) {0}, a list of origin ids, with their default user
SELECT O.ORIGIN_ID, O.ORIGIN_CODE, O.ORIGIN_NAME, O.DEFAULT_USER_ID FROM ORIGIN O WHERE O.ORIGIN_ID IN ({0}) ORDER BY O.ORIGIN_ID
