--#1 CreateCommitment of CCost (COMMITMENT_BOQ_ADDITIONFROMCOMMITMENT): the BOQ items {0} (ids "a,b,...") taken into a commitment are marked as committed (status 2; 0, as ManageBOQ adds them, is an item nothing holds)
UPDATE BOQ_ITEM_DTL SET BOQ_ITEM_STATUS = 2 WHERE BOQ_ITEM_ID IN ({0})
