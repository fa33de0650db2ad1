--#2@CBillOfQuantity.ReviseBOQ ReviseBOQ: the custom property classes linked to object type {0} ({2}) for specialisation {1} (no row: its items have no custom properties to revise)
SELECT L.CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK L WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} AND L.OBJ_TYPE = {2}
