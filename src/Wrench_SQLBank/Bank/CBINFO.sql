--#3@CProjects.ValidateManageRule GetOrderRuleLinkCount: the task rules made from the rules ({0} RULE_ID list; COUNT is read)
SELECT count(*) AS "COUNT" FROM WBS_TASK_RULES WHERE RULE_ID IN ({0})
