--#1 PartInfo: the part ({0}) to obsolete, reject or revoke
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#2 UpdatePartInfo: sets the status columns given ({0}: COL = value, ...) of a part ({1})
UPDATE PART_MASTER SET {0} WHERE PART_ID = {1}
