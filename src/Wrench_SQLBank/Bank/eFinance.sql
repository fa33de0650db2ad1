--#3 ManageOrigin (eUpdateOriginWrenchXchangeDetails): the exchange-server details of origin {0} take the SET list {1}; an origin that has none yet gets the INSERT {2} (its quotes masked by the caller)
DO $$ BEGIN
IF EXISTS (SELECT 1 FROM WRENCH_XCHANGE_ORIGIN_DETAILS WHERE ORIGIN_ID = {0}) THEN UPDATE WRENCH_XCHANGE_ORIGIN_DETAILS SET {1} WHERE ORIGIN_ID = {0}; ELSE {2}; END IF;
END $$
