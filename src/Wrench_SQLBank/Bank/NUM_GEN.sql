--#22 ValidateUpdateNumberingTemplate: the number of other numbering templates than {0} with code {1} (quotes doubled)
SELECT COUNT(*) AS CNT FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID <> {0} AND upper(TEMPLATE_CODE) = upper('{1}')
--#2003@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (revert document nums): the numbers given out under numbering template {0} to objects of every type (AUTO_GEN_STATUS)
DELETE FROM AUTO_GEN_STATUS WHERE TEMPLATE_ID = {0}
--#2004@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (reset cor hdr doc num id to 0): no table here keeps a correspondence header's numbering template ({0} TEMPLATE_ID): resets nothing
SELECT {0}::integer AS TEMPLATE_ID WHERE false
--#2001@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (revert part nums): the numbers numbering template {0} generated, of every object type (NGEN_NUMBER_DETAILS; no table keeps part numbers apart)
DELETE FROM NGEN_NUMBER_DETAILS WHERE TEMPLATE_ID = {0}
--#2002@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate: the values the automatic blocks of numbering template {0} gave (NGEN_AUTO_VALUE)
DELETE FROM NGEN_AUTO_VALUE WHERE TEMPLATE_ID = {0}
--#2005@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate: the list values of the value blocks of numbering template {0} (NGEN_LIST_VALUE)
DELETE FROM NGEN_LIST_VALUE WHERE TEMPLATE_ID = {0}
--#2006@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate: the links of the blocks of numbering template {0} to the blocks they depend on (NGEN_BLOCK_LINKS)
DELETE FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0}
--#2007@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate: the blocks of numbering template {0} (NGEN_TEMPLATE_DETAILS)
DELETE FROM NGEN_TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#2008@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate: numbering template {0} itself (NGEN_TEMPLATE_MASTER), after the rows that name it
DELETE FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID = {0}
--#1004@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update doc num gen logic): {0} the set clause (DOC_NUM_TMPL_ID, CAN_CHANGE_NUM_LOGIC), {1} the template; no table here holds DOC_NUM_TMPL_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1005@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update doc num gen logic header): {0} the set clause (DOC_NUM_TMPL_ID, CAN_CHANGE_NUM_LOGIC), {1} the template; no table here holds DOC_NUM_TMPL_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1006@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update corr num gen logic header): {0} the set clause (PROJECT_NUM_TMPL_ID, CAN_CHANGE_NUM_LOGIC), {1} the template; no table here holds PROJECT_NUM_TMPL_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1007@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update num template doc): the projects' document numbering templates (ORDER_DOC_NUM_TEMPLATE) naming template {1} set to {0} (DOC_NUM_TEMPLATE_ID = 0); the removal is refused while one names it
UPDATE ORDER_DOC_NUM_TEMPLATE SET {0} WHERE DOC_NUM_TEMPLATE_ID = {1}
--#1008@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update num tmpl corr): {0} the set clause (CORR_NUM_TEMPLATE), {1} the template; no table here holds CORR_NUM_TEMPLATE: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1009@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update part num gen logic header): {0} the set clause (PART_NUM_TMPL_ID, CAN_CHANGE_NUM_LOGIC), {1} the template; no table here holds PART_NUM_TMPL_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1010@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update part num gen logic): {0} the set clause (PART_NUM_TMPL_ID, CAN_CHANGE_NUM_LOGIC), {1} the template; no table here holds PART_NUM_TMPL_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
--#1011@CNumberGenerator.RemoveNumberingTemplate RemoveNumberingTemplate (update cnt gen link): {0} the set clause (CN_TEMP_ID), {1} the template; no table here holds CN_TEMP_ID: clears nothing
SELECT {1}::integer AS TEMPLATE_ID WHERE false
