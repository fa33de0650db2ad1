--#12 GetOTP: the code given for an authentication id ({0}) and code ({1}) while its counter is above {2} (a used code has counter 0)
SELECT OTP_ID, AUTHENTICATION_TYPE, AUTHENTICATION_ID, OBJECT_TYPE, OBJECT_ID, OTP_TYPE, OTP_COUNTER, isnull(LAST_EDITED_ON, CREATED_ON) AS CREATED_ON
FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} AND OTP = {1} AND OTP_COUNTER > {2}
--#18 InsertOTPDtl: records the use of a code ({0} entry type 1, {1} code id, {2} the code, {3} its counter after use)
INSERT INTO WRENCH_OTP_LOG (LOG_TYPE, OTP_ID, OTP, OTP_COUNTER) VALUES ({0}, {1}, '{2}', {3})
--#19 InsertOTPLeg: records the use of a code in the ledger ({0} entry type 2, {1} code id, {2} the code, {3} its counter after use)
INSERT INTO WRENCH_OTP_LOG (LOG_TYPE, OTP_ID, OTP, OTP_COUNTER) VALUES ({0}, {1}, '{2}', {3})
--#22 Update_OTP_Counter: sets ({0} the SET list) the code {1}
UPDATE WRENCH_OTP SET {0} WHERE OTP_ID = {1}
