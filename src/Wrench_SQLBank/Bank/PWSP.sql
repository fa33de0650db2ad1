--#1@CTransmittal.Release Release (GETWKFLTEMPLIDBYSITEOPRID): the review package transmittal {0} was made for (PACKAGE_HDR.TRANS_ID), which the release completes
SELECT PACKAGE_ID FROM PACKAGE_HDR WHERE TRANS_ID = {0}
