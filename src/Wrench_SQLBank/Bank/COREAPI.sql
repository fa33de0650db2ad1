--#12 GetOTP: the code given for an authentication id ({0}) and code ({1}) while its counter is above {2} (a used code has counter 0)
SELECT OTP_ID, AUTHENTICATION_TYPE, AUTHENTICATION_ID, OBJECT_TYPE, OBJECT_ID, OTP_TYPE, OTP_COUNTER, isnull(LAST_EDITED_ON, CREATED_ON) AS CREATED_ON
FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} AND OTP = {1} AND OTP_COUNTER > {2}
--#18 InsertOTPDtl: records the use of a code ({0} entry type 1, {1} code id, {2} the code, {3} its counter after use)
INSERT INTO WRENCH_OTP_LOG (LOG_TYPE, OTP_ID, OTP, OTP_COUNTER) VALUES ({0}, {1}, '{2}', {3})
--#19 InsertOTPLeg: records the use of a code in the ledger ({0} entry type 2, {1} code id, {2} the code, {3} its counter after use)
INSERT INTO WRENCH_OTP_LOG (LOG_TYPE, OTP_ID, OTP, OTP_COUNTER) VALUES ({0}, {1}, '{2}', {3})
--#22 Update_OTP_Counter: sets ({0} the SET list) the code {1}
UPDATE WRENCH_OTP SET {0} WHERE OTP_ID = {1}
--#12@CUtility.54 GetOTP: the one-time password given to an address ({0}) with this code ({1}) that is not used yet (its counter above {2})
SELECT OTP_ID, OBJECT_TYPE, OBJECT_ID, OTP_COUNTER, CREATED_ON FROM WRENCH_OTP WHERE AUTHENTICATION_ID = {0} AND OTP = {1} AND OTP_COUNTER > {2}::integer
--#22@CUtility.54 Update_OTP_Counter: sets the columns given ({0}: COL = value, ...) of a one-time password ({1})
UPDATE WRENCH_OTP SET {0} WHERE OTP_ID = {1}
--#18@CUtility.54 InsertOTPDtl: records the use ({0}: 1, the code checked) of a one-time password ({1}) with its code ({2}) and status ({3}), numbered as GetNextId numbers OTP details (server id, 0, counter)
WITH C AS (UPDATE COUNTERS_CONFIG SET NEXT_OTP_DTL_ID = NEXT_OTP_DTL_ID + 1 RETURNING NEXT_OTP_DTL_ID - 1 AS ID)
INSERT INTO WRENCH_OTP_DTL (OTP_DTL_ID, OTP_ID, OTP, DTL_TYPE, STATUS) SELECT (S.NATIVE_SERVER_ID::text || '0' || C.ID::text)::integer, {1}::integer, {2}, {0}::integer, {3}::integer FROM C, SYS_CONFIG S
--#19@CUtility.54 InsertOTPLeg: records the use ({0}: 2, the code spent) of a one-time password ({1}) with its code ({2}) and status ({3}), numbered as GetNextId numbers OTP details (server id, 0, counter)
WITH C AS (UPDATE COUNTERS_CONFIG SET NEXT_OTP_DTL_ID = NEXT_OTP_DTL_ID + 1 RETURNING NEXT_OTP_DTL_ID - 1 AS ID)
INSERT INTO WRENCH_OTP_DTL (OTP_DTL_ID, OTP_ID, OTP, DTL_TYPE, STATUS) SELECT (S.NATIVE_SERVER_ID::text || '0' || C.ID::text)::integer, {1}::integer, {2}, {0}::integer, {3}::integer FROM C, SYS_CONFIG S
