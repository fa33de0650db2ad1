--#8 ORDER_ID (CBillOfQuantity.ValidateReviseBOQ): the project and project specialisation of BOQ {0}
SELECT BOQ_ID, ORDER_ID, ORDER_SPECIALISATION_ID FROM BOQ_HDR WHERE BOQ_ID = {0}
--#2 BOQ_REVISION_DATA (CBillOfQuantity.ValidateRemoveBOQRevision, RemoveBOQRevision): revision {0} of a BOQ with its BOQ, project, specialisation and internal revision number
SELECT R.BOQ_REV_ID, R.BOQ_ID, R.ORDER_ID, R.ORDER_SPECIALISATION_ID, S.SPECIALISATION_ID, R.INT_REV_NO FROM BOQ_HDR_REV R LEFT JOIN ORDER_SPECIALISATION S ON S.ORDER_SPECIALISATION_ID = R.ORDER_SPECIALISATION_ID WHERE R.BOQ_REV_ID = {0}
--#2017 RemoveBOQ of CBillOfQuantity: deletes the BOQ header {0}
DELETE FROM BOQ_HDR WHERE BOQ_ID = {0}
