--#1@CBillOfQuantity.RemoveBOQRevision RemoveBOQRevision (FIND_RELATED_TABLE_FOR_SPECIALISATION): the custom property classes linked to object type {0} ({2}) for specialisation {1} (no row: the revision's items have no custom properties to remove)
SELECT L.CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK L WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} AND L.OBJ_TYPE = {2}
