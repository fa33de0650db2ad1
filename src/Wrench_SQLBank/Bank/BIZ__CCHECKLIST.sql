--#1 REMOVE_CHECKLIST_RULE_DETAILS: removes the conditions of a checklist rule ({0} rule id)
DELETE FROM CHECKLIST_RULE_DETAILS WHERE RULE_ID = {0}
--#2 REMOVE_CHECKLIST_RULE_DETAILS_PERSON: removes the persons a checklist rule's conditions name ({0} rule id)
DELETE FROM CHECKLIST_RULE_DETAILS_PERSON WHERE RULE_ID = {0}
--#3 REMOVE_CHECKLIST_RULE: removes a checklist rule with the item filters that hang on it ({0} rule id)
WITH F AS (DELETE FROM CHECKLIST_RULE_FILTER WHERE RULE_ID = {0}) DELETE FROM CHECKLIST_RULE_HEADER WHERE RULE_ID = {0}
