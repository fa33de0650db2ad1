--#1 eDeleteOrigin: origin {0}
DELETE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#2 eDeleteOriginLocationLink: location {1} of origin {0}
DELETE FROM ORIGIN_LOCATION_LINK WHERE ORIGIN_ID = {0} AND LOCATION_ID = {1}
--#3 eDeleteOriginLocationLinkAll: the locations of origin {0}
DELETE FROM ORIGIN_LOCATION_LINK WHERE ORIGIN_ID = {0}
--#4 eDeleteOriginSpecialisationLink: specialisation {1} of origin {0}
DELETE FROM ORIGIN_SPECIALISATION_LINK WHERE ORIGIN_ID = {0} AND SPECIALISATION_ID = {1}
--#5 eDeleteOriginSpecialisationLinkAll: the specialisations of origin {0}
DELETE FROM ORIGIN_SPECIALISATION_LINK WHERE ORIGIN_ID = {0}
--#6 eDeleteOriginWrenchXchangeDetails: the exchange details of origin {0}
DELETE FROM WRENCH_XCHANGE_ORIGIN_DETAILS WHERE ORIGIN_ID = {0}
--#7 eGetOriginTypeDetails: origin type {0}, its code and description
SELECT ID, CODE AS ORIGIN_CODE, DESCR AS ORIGIN_DESCRIPTION FROM DOC_ORG_MSTR WHERE ID = {0}
--#8 eInsertOriginLocationLink: location {1} for origin {0}
INSERT INTO ORIGIN_LOCATION_LINK (ORIGIN_ID, LOCATION_ID) VALUES ({0}, {1})
--#9 eInsertOriginSpecialisationLink: specialisation {1} for origin {0}
INSERT INTO ORIGIN_SPECIALISATION_LINK (ORIGIN_ID, SPECIALISATION_ID) VALUES ({0}, {1})
--#10 eUpdateMastersMaster: {0} the SET list of origin {1}
UPDATE ORIGIN SET {0} WHERE ORIGIN_ID = {1}
