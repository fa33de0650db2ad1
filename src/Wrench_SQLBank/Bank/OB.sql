--#1068 UpdateMeetingType: {0} the SET list of meeting type {1}
UPDATE MEETING_TYPE_MASTER SET {0} WHERE MEETING_TYPE_ID = {1}
--#1070 UpdateMeetingType: the sub-types of meeting type {0} (level {1}) are one level below it
UPDATE MEETING_TYPE_MASTER SET LEVEL_NUMBER = {1} + 1 WHERE MEETING_TYPE_PARENT_ID = {0}
--#1071 UpdateMeetingType: meeting type {0} keeps its level {1}
UPDATE MEETING_TYPE_MASTER SET LEVEL_NUMBER = {1} WHERE MEETING_TYPE_ID = {0}
--#288 ValidateRemoveMeetingType: meeting type {0} and the sub-types under it
SELECT MEETING_TYPE_ID FROM MEETING_TYPE_MASTER WHERE MEETING_TYPE_ID = {0} OR MEETING_TYPE_PARENT_ID = {0}
