--#1 ManageJMS of CJointMeasurementSheet (DeleteItemDtls): the items of sheet {0} and their references
DELETE FROM JMS_REFFERENCES WHERE JMS_ITEM_ID IN (SELECT JMS_ITEM_ID FROM JMS_DTL WHERE JMS_ID = {0}); DELETE FROM JMS_DTL WHERE JMS_ID = {0}
--#2 ManageJMS of CJointMeasurementSheet (DeleteAttachments): the attachments of sheet {0}
DELETE FROM JMS_ATTACHMENTS WHERE JMS_ID = {0}
--#3 ManageJMS of CJointMeasurementSheet (DeleteHeader): sheet {0}
DELETE FROM JMS_HDR WHERE JMS_ID = {0}
--#4 ManageJMS of CJointMeasurementSheet (UpdateHeader): the SET list {0} on sheet {1}
UPDATE JMS_HDR SET {0} WHERE JMS_ID = {1}
--#5 ManageJMS of CJointMeasurementSheet (DeleteAttachment): the attachment of sheet {0} of object {1} of type {2}
DELETE FROM JMS_ATTACHMENTS WHERE JMS_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
--#6 ManageJMS of CJointMeasurementSheet (UpdateAttachment): the SET list {0} on the attachment of sheet {1} of object {2} of type {3}
UPDATE JMS_ATTACHMENTS SET {0} WHERE JMS_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
--#7 ManageJMS of CJointMeasurementSheet (DeleteItem): item {0} and its references
DELETE FROM JMS_REFFERENCES WHERE JMS_ITEM_ID = {0}; DELETE FROM JMS_DTL WHERE JMS_ITEM_ID = {0}
--#8 ManageJMS of CJointMeasurementSheet (UpdateItem): the SET list {0} on item {1}
UPDATE JMS_DTL SET {0} WHERE JMS_ITEM_ID = {1}
--#9 ManageJMS of CJointMeasurementSheet (DeleteRefDetail): the reference of item {0} to object {1} of type {2}
DELETE FROM JMS_REFFERENCES WHERE JMS_ITEM_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
