--#1004 ManageUIObjectLInks UPDATE: sets ({0} the SET list) the link of screen {1} to object {3} of type {4} ({2} the parent link, -1 for none; the link is the one the screen, object and type find, as when an INSERT becomes this UPDATE)
UPDATE UI_OBJECT_LINKS SET {0} WHERE UI_ID = {1} AND OBJECT_ID = {3} AND OBJECT_TYPE = {4}
