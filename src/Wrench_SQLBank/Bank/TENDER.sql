--#1 GetTenderList: the tenders of project {0} (category {1}, every category when it is below 0) at their latest revision, {2} the caller's filter
SELECT T.TENDER_ID, T.INT_REV_NO, T.REVISION, T.TENDER_REF_NO, T.TENDER_DESCRIPTION, T.CATEGORY, T.TENDER_STATUS, T.EXTENDED_STATUS, T.ORDER_ID, T.BID_SUBMISSION_DATE, T.TENDER_CLOSING_DATE, T.BID_OPENING_DATE, T.BID_START_DATE, T.BID_END_DATE, T.CURRENCY_ID, T.COST_CODE_ID, T.TASK_ID, T.DRAFT_BY, D.USER_NAME AS DRAFT_BY_NAME, T.DRAFT_ON, T.LAST_EDITED_BY, T.LAST_EDITED_ON FROM TENDER_DTL T LEFT JOIN USER_MSTR D ON D.USER_ID = T.DRAFT_BY WHERE T.ORDER_ID = {0} AND ({1} < 0 OR T.CATEGORY = {1}) AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = T.TENDER_ID) {2} ORDER BY T.TENDER_ID
--#2 GetTenderDetails: the header of tender {0} at internal revision {1} (its latest when below 0), {2} the caller's filter
SELECT T.TENDER_ID, T.INT_REV_NO, T.REVISION, T.TENDER_REF_NO, T.TENDER_DESCRIPTION, T.CATEGORY, T.TENDER_STATUS, T.EXTENDED_STATUS, T.ORDER_ID, O.ORDER_NO, T.BID_SUBMISSION_DATE, T.TENDER_CLOSING_DATE, T.BID_OPENING_DATE, T.BID_START_DATE, T.BID_END_DATE, T.SESSION_TIME, T.MIN_BID_DECREMENT, T.MAX_BID_DECREMENT, T.CURRENCY_ID, T.COST_CODE_ID, T.TASK_ID, T.REMARKS, T.BID_EVAL_OTP_VERIFIED, T.DRAFT_BY, D.USER_NAME AS DRAFT_BY_NAME, T.DRAFT_ON, T.LAST_EDITED_BY, T.LAST_EDITED_ON FROM TENDER_DTL T LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = T.ORDER_ID LEFT JOIN USER_MSTR D ON D.USER_ID = T.DRAFT_BY WHERE T.TENDER_ID = {0} AND (T.INT_REV_NO = {1} OR ({1} < 0 AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = T.TENDER_ID))) {2}
--#3 GetTenderDetails: the internal distribution list of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT L.TENDER_ID, L.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.EMAIL_ADDRESS FROM TENDER_INT_DISTRIBUTION_LIST L LEFT JOIN USER_MSTR U ON U.USER_ID = L.USER_ID WHERE L.TENDER_ID = {0} {2} ORDER BY U.USER_NAME
--#4 GetTenderDetails: the specialisations of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT S.TENDER_ID, S.SPECIALISATION_ID FROM TENDER_SPECIALISATION S WHERE S.TENDER_ID = {0} {2} ORDER BY S.SPECIALISATION_ID
--#5 GetTenderDetails: the locations of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT L.TENDER_ID, L.LOCATION_ID FROM TENDER_LOCATION L WHERE L.TENDER_ID = {0} {2} ORDER BY L.LOCATION_ID
--#6 GetTenderDetails: the attachments of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT A.TENDER_ATTACHMENT_ID, A.TENDER_ID, A.CATEGORY, A.ATTACHMENT_SOURCE, A.ATTACHMENT_DESCRIPTION, A.FILE_ID, A.IDOC_ID, A.DOC_INT_REV_NO, A.ATTACHED_BY, U.USER_NAME AS ATTACHED_BY_NAME, A.ATTACHED_ON FROM TENDER_ATTACHMENTS A LEFT JOIN USER_MSTR U ON U.USER_ID = A.ATTACHED_BY WHERE A.TENDER_ID = {0} {2} ORDER BY A.TENDER_ATTACHMENT_ID
--#7 GetTenderDetails: the bill-of-quantity items of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT B.TENDER_BOQ_ID, B.TENDER_ID, B.BOQ_ITEM_ID FROM TENDER_BOQ B WHERE B.TENDER_ID = {0} {2} ORDER BY B.TENDER_BOQ_ID
--#8 GetTenderDetails: the vendors of tender {0} ({1} the revision asked for) with their origin's name, {2} the caller's filter
SELECT V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, O.ORIGIN_NAME, V.VENDOR_STATUS FROM TENDER_VENDORS V LEFT JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID WHERE V.TENDER_ID = {0} {2} ORDER BY V.TENDER_VENDOR_ID
--#9 GetTenderDetails: the bid settings of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT S.* FROM TENDER_SETTINGS S WHERE S.TENDER_ID = {0} {2}
--#24 GetTenderDetails: the specialisations of the vendors of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT V.TENDER_VENDOR_ID, V.ORIGIN_ID, S.SPECIALISATION_ID FROM TENDER_VENDORS V JOIN ORIGIN_SPECIALISATION_LINK S ON S.ORIGIN_ID = V.ORIGIN_ID WHERE V.TENDER_ID = {0} {2} ORDER BY V.TENDER_VENDOR_ID, S.SPECIALISATION_ID
--#25 GetTenderDetails: the locations of the vendors of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT V.TENDER_VENDOR_ID, V.ORIGIN_ID, L.LOCATION_ID FROM TENDER_VENDORS V JOIN ORIGIN_LOCATION_LINK L ON L.ORIGIN_ID = V.ORIGIN_ID WHERE V.TENDER_ID = {0} {2} ORDER BY V.TENDER_VENDOR_ID, L.LOCATION_ID
--#26 GetTenderDetails: the rate split-up of the bill-of-quantity items of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT B.TENDER_BOQ_ID, B.BOQ_ITEM_ID, R.RATE_TYPE_ID, R.BOQ_ITEM_RATE, R.BOQ_ITEM_TAX_PERCENTAGE, R.BOQ_ITEM_TAX_AMOUNT FROM TENDER_BOQ B JOIN BOQ_ITEM_RATE_SPLITUP R ON R.BOQ_ITEM_ID = B.BOQ_ITEM_ID WHERE B.TENDER_ID = {0} {2} ORDER BY B.TENDER_BOQ_ID, R.RATE_TYPE_ID
--#127 GetTenderDetails: the management team of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT M.*, U.LOGIN_NAME, U.USER_NAME FROM TENDER_MANAGEMENT_TEAM M LEFT JOIN USER_MSTR U ON U.USER_ID = M.USER_ID WHERE M.TENDER_ID = {0} {2} ORDER BY U.USER_NAME
--#128 GetTenderDetails: the bid evaluators of tender {0} ({1} the revision asked for), {2} the caller's filter
SELECT E.TENDER_ID, E.USER_ID, U.LOGIN_NAME, U.USER_NAME, E.CREATED_BY, E.CREATED_ON FROM TENDER_BID_EVALUATORS E LEFT JOIN USER_MSTR U ON U.USER_ID = E.USER_ID WHERE E.TENDER_ID = {0} {2} ORDER BY U.USER_NAME
--#6@CTender.ValidateUpdateTenderProperties ValidateUpdateTenderProperties (GetTenderInfo): project, status and category of tender {0} at its latest revision
SELECT T.TENDER_ID, T.INT_REV_NO, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#15 the header of tender {0} at its latest revision (revision, reference, status, project, category)
SELECT T.TENDER_ID, T.INT_REV_NO, T.REVISION, T.TENDER_REF_NO, T.TENDER_DESCRIPTION, T.TENDER_STATUS, T.EXTENDED_STATUS, T.ORDER_ID, T.CATEGORY, T.BID_SUBMISSION_DATE, T.TENDER_CLOSING_DATE, T.BID_OPENING_DATE, T.BID_START_DATE, T.BID_END_DATE, T.CURRENCY_ID, T.COST_CODE_ID, T.TASK_ID, T.REMARKS, T.SESSION_TIME, T.MIN_BID_DECREMENT, T.MAX_BID_DECREMENT FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#3@CTender.GetTenderBidDetails GetPOList: the purchase orders (commitments) placed on tender {0} with their vendor, {1} the caller's filter
SELECT C.COMMITMENT_ID, C.TENDER_ID, C.PO_NO, C.COMMITMENT_REF_NO, C.COMMITMENT_DESCRIPTION, C.COMMITMENT_STATUS, C.COMMITMENT_DATE, C.ORDER_ID, C.ORIGIN_ID, O.ORIGIN_NAME FROM COST_COMMITMENT C LEFT JOIN ORIGIN O ON O.ORIGIN_ID = C.ORIGIN_ID WHERE C.TENDER_ID = {0} {1} ORDER BY C.COMMITMENT_ID
--#1005 UpdateTenderSettings: the settings of tender {1} take the SET list {0}
UPDATE TENDER_SETTINGS SET {0} WHERE TENDER_ID = {1}
--#2014 UpdateTenderSettings: removes user {1} from the internal distribution list of tender {0}
DELETE FROM TENDER_INT_DISTRIBUTION_LIST WHERE TENDER_ID = {0} AND USER_ID = {1}
--#122 ValidateBidEvaluatorsOTP: whether evaluator {1} of tender {0} has already validated an OTP (CNT 1)
SELECT count(*) AS CNT FROM TENDER_BID_EVALUATORS E WHERE E.TENDER_ID = {0} AND E.USER_ID = {1} AND E.BID_EVAL_OTP_VALIDATED_ON IS NOT NULL
--#123 GenerateBidEvaluatorsOTP: the bid evaluators of tender {0} with their external mail address
SELECT TENDER_ID, USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID, BID_EVAL_OTP_VALIDATED_ON FROM (SELECT E.TENDER_ID, E.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.EXT_MAIL_ID, E.BID_EVAL_OTP_VALIDATED_ON FROM TENDER_BID_EVALUATORS E JOIN USER_MSTR U ON U.USER_ID = E.USER_ID WHERE E.TENDER_ID = {0}) V ORDER BY USER_ID
--#1001 the header of tender {1} at its latest revision takes the SET list {0}
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#3@CTender.ManageVendor ManageVendor, ValidateManageTenderManagementTeam (GET_TENDER): revision, project, status and category of tender {0} at its latest revision
SELECT T.TENDER_ID, T.INT_REV_NO, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#4@CTender.AcceptTender AcceptTender (GET_TENDER_DETAILS): reference, status, revision, category and dates of tender {0} at its latest revision; IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO, T.TENDER_STATUS, T.CATEGORY, T.BID_SUBMISSION_DATE, T.BID_START_DATE, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#5@CTender.AcceptTender AcceptTender (GET_VENDOR_DETAILS_FOR_ACCEPT): the vendor row of origin {0} on tender {1}
SELECT V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, V.INVITATION_ACCEPTED_ON FROM TENDER_VENDORS V WHERE V.ORIGIN_ID = {0} AND V.TENDER_ID = {1}
--#6@CTender.AcceptTender AcceptTender (GET_VENDOR_INFORMATION_FOR_ACCEPT): the invitation settings of tender {0}
SELECT S.TENDER_ID, S.INVITATION_EXPIRE_ON FROM TENDER_SETTINGS S WHERE S.TENDER_ID = {0}
--#1@CTender.AcceptTender AcceptTender (ADD_INVITATION_ACCEPTED_STATUS): the vendor row of origin {2} on tender {1} takes the SET list {0}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#6@CTender.CreateBid ValidateCreateBid (LIST_TENDER_FORM_VENDOR): status and category of tender {0} at its latest revision; IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_STATUS, T.CATEGORY, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1@CTender.CreateBid ValidateCreateBid (CHECK_VENDOR_TENDER_INVITED): the vendor row of origin {0} on tender {1}
SELECT V.TENDER_VENDOR_ID, V.VENDOR_STATUS FROM TENDER_VENDORS V WHERE V.ORIGIN_ID = {0} AND V.TENDER_ID = {1}
--#11@CTender.CreateBid ValidateCreateBid (VALIDATE_BID_CREATE): the bids of origin {1} on tender {0}
SELECT B.BID_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} AND V.ORIGIN_ID = {1}
--#4@CTender.CreateBid CreateBid (GET_TENDER_INFO_AND_VENDOR_INFO): the vendor row of origin {1} on tender {0} with the tender's category and current bidding session
SELECT V.TENDER_VENDOR_ID, T.CATEGORY, (SELECT max(B.SESSION_ID) FROM TENDER_BID_HDR B JOIN TENDER_VENDORS W ON W.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE W.TENDER_ID = V.TENDER_ID) AS SESSION_ID FROM TENDER_VENDORS V JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE V.TENDER_ID = {0} AND V.ORIGIN_ID = {1}
--#2@CTender.CreateBid CreateBid (CREATE_BID_EXISTS): the latest bid of origin {1} on tender {0} (IS_BID_EXIST 1)
SELECT 1 AS IS_BID_EXIST, B.BID_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} AND V.ORIGIN_ID = {1} ORDER BY B.BID_ID DESC, B.BID_INT_REV_NO DESC LIMIT 1
--#9@CTender.CreateBid CreateBid (UPDATE_SSQUID_BID): bid {1} takes the SET list {0}
UPDATE TENDER_BID_HDR SET {0} WHERE BID_ID = {1}
--#7@CTender.ReviseBid GetLiveBidSessionDetail: the bids of tender {0} with their vendor and bidding session
SELECT V.TENDER_ID, V.TENDER_VENDOR_ID, V.ORIGIN_ID, O.ORIGIN_NAME, V.VENDOR_STATUS, B.BID_ID, B.BID_INT_REV_NO, B.TENDER_INT_REV_NO, B.SESSION_ID, B.CREATED_ON, B.LAST_EDITED_ON FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID LEFT JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID WHERE V.TENDER_ID = {0} ORDER BY B.BID_ID, B.BID_INT_REV_NO
--#3@CTender.GetTenderComparisonDetails GetTenderComparisonDetails (BID_SUMMARY): per vendor of tender {0} (only the origins {1} when given), its bids and latest bid, {2} the caller's filter
SELECT * FROM (SELECT V.TENDER_ID, V.TENDER_VENDOR_ID, V.ORIGIN_ID, O.ORIGIN_CODE, O.ORIGIN_NAME, V.VENDOR_STATUS, count(B.BID_ID) AS BID_COUNT, max(B.BID_ID) AS BID_ID, max(B.SESSION_ID) AS SESSION_ID, max(B.LAST_EDITED_ON) AS LAST_EDITED_ON FROM TENDER_VENDORS V LEFT JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID LEFT JOIN TENDER_BID_HDR B ON B.TENDER_VENDOR_ID = V.TENDER_VENDOR_ID GROUP BY V.TENDER_ID, V.TENDER_VENDOR_ID, V.ORIGIN_ID, O.ORIGIN_CODE, O.ORIGIN_NAME, V.VENDOR_STATUS) BID_SUMMARY WHERE TENDER_ID = {0} AND ('{1}' = '' OR ORIGIN_ID = ANY (string_to_array('{1}', ',')::integer[])) {2} ORDER BY ORIGIN_ID
--#8@CTender.GetTenderComparisonDetails GetTenderComparisonDetails (UPDATE_TENDER): the header of tender {1} at its latest revision takes the SET list {0}
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#2023@CTender.ProcessReverseBidAutoClose ExitBidRoom: user {1} leaves the bid room of tender {0}
DELETE FROM TENDER_BID_PARTICIPANTS WHERE TENDER_ID = {0} AND USER_ID = {1}
--#15@CTender.RejectTender ValidateRejectTender, RejectTender: the header of tender {0} at its latest revision; IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO, T.TENDER_STATUS, T.CATEGORY, T.ORDER_ID, T.BID_SUBMISSION_DATE, T.BID_START_DATE, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#20@CTender.RejectTender ValidateRejectTender: the vendor row of origin {0} on tender {1}
SELECT V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, V.INVITATION_ACCEPTED_ON FROM TENDER_VENDORS V WHERE V.ORIGIN_ID = {0} AND V.TENDER_ID = {1}
--#121@CTender.RejectTender ValidateRejectTender: the invitation settings of tender {0}
SELECT S.TENDER_ID, S.INVITATION_EXPIRE_ON FROM TENDER_SETTINGS S WHERE S.TENDER_ID = {0}
--#1007@CTender.RejectTender RejectTender: the vendor row of origin {2} on tender {1} takes the SET list {0}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#85@CTender.UpdateSessionStatus UpdateSessionStatus: the running reverse auction of tender {0}: its session now (sessions of SESSION_TIME minutes from the bid start), the session last recorded, whether a challenged session extends the bid, and when the session now ends
SELECT T.TENDER_ID, floor(extract(epoch FROM now() - T.BID_START_DATE) / (T.SESSION_TIME * 60))::integer + 1 AS CURRENT_SESSION, coalesce(T.SESSION_ID, 0) AS EXISTING_SESSION, S.EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION AS IS_CHALLENGING_NEXT_SESSION, T.BID_START_DATE + (floor(extract(epoch FROM now() - T.BID_START_DATE) / (T.SESSION_TIME * 60)) + 1) * T.SESSION_TIME * interval '1 minute' AS CURRENT_SESSION_END_TIME FROM TENDER_DTL T LEFT JOIN TENDER_SETTINGS S ON S.TENDER_ID = T.TENDER_ID WHERE T.TENDER_ID = {0} AND T.SESSION_TIME > 0 AND T.BID_START_DATE <= now() AND (T.BID_END_DATE IS NULL OR T.BID_END_DATE >= now()) ORDER BY T.INT_REV_NO DESC LIMIT 1
--#113@CTender.UpdateSessionStatus UpdateSessionStatus: the bids of tender {0} made in the sessions {1} (a challenge of the session)
SELECT B.BID_ID, B.SESSION_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} AND B.SESSION_ID IN ({1})
--#95@CTender.UpdateSessionStatus UpdateSessionStatus: the bids of tender {0} with the user who made each (told that the bid has ended)
SELECT B.BID_ID, B.CREATED_BY AS USER_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} ORDER BY B.BID_ID
--#1@CTender.ManageBidDetails ManageBidDetails (GET_ITEM_AMOUNTS_QV): the quantities of the BOQ items {0} (comma separated) of tender {1}
SELECT TB.BOQ_ITEM_ID, I.QTY FROM TENDER_BOQ TB JOIN BOQ_ITEM_DTL I ON I.BOQ_ITEM_ID = TB.BOQ_ITEM_ID WHERE TB.TENDER_ID = {1} AND TB.BOQ_ITEM_ID IN ({0})
--#2@CTender.ManageBidDetails ManageBidDetails (GET_VERIFY_RECHECK): the submission (latest internal revision) of bid {0} that its new lines belong to
SELECT B.BID_INT_REV_NO AS SUBMISSION FROM TENDER_BID_HDR B WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#3@CTender.ManageBidDetails ManageBidDetails (IS_REVERSE_BID_EXIST): the lines bid {0} already holds (a bid that is bid again in its session)
SELECT count(*) AS IS_REVERSE_BID_EXIST FROM TENDER_BID_DTL D WHERE D.BID_ID = {0}
--#4@CTender.ManageBidDetails ManageBidDetails (UPDATE_BID_SPLIT_UP): the rate split-up of rate type {3} of item {2} of bid {1} takes the SET list {0}
UPDATE TENDER_BID_DTL_RATE_SPLITUP SET {0} WHERE BID_ID = {1} AND BOQ_ITEM_ID = {2} AND RATE_TYPE_ID = {3}
--#5@CTender.ManageBidDetails ManageBidDetails (UPDATE_REVISED_BID): the line of item {2} of bid {1} takes the SET list {0}, then its AMOUNT as an added line's: the AMOUNT given {3} unless -1, else its rate (0 when none or -1) times the item's required quantity (1 when none)
UPDATE TENDER_BID_DTL SET {0} WHERE BID_ID = {1} AND BOQ_ITEM_ID = {2}; UPDATE TENDER_BID_DTL D SET AMOUNT = coalesce(nullif({3}, -1), coalesce(nullif(D.RATE, -1), 0) * coalesce((SELECT I.QTY FROM BOQ_ITEM_DTL I WHERE I.BOQ_ITEM_ID = D.BOQ_ITEM_ID), 1)) WHERE D.BID_ID = {1} AND D.BOQ_ITEM_ID = {2}
--#5311 SubmitBid (GetBidHeaderDetailsForDML): bid {0} at its latest revision with its tender (reference, status at the latest revision), vendor origin and the vendor's status
SELECT B.BID_ID, B.BID_INT_REV_NO, B.TENDER_INT_REV_NO, V.VENDOR_STATUS, V.TENDER_ID, V.ORIGIN_ID, T.TENDER_REF_NO, T.TENDER_STATUS FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#5312 SubmitBid (UpdateBidHeader): the vendor row of bid {1} takes the SET list {0} (VENDOR_STATUS, SUBMITTED_ON: RePublishTender resets the two on the vendor row; the refusals read the vendor's status)
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_VENDOR_ID = (SELECT B.TENDER_VENDOR_ID FROM TENDER_BID_HDR B WHERE B.BID_ID = {1} LIMIT 1)
--#4@CTender.GetTenderComparisonDetails GetTenderComparisonDetails (TENDER_BOQ): the BOQ items of tender {0} with code, description (column BOQ_ITEM_{3} of the caller's language), quantity and unit, {2} the caller's filter ({1} the origins asked for: the BOQ is the same for all)
SELECT * FROM (SELECT TB.TENDER_ID, TB.TENDER_BOQ_ID, TB.BOQ_ITEM_ID, I.BOQ_ITEM_CODE, I.BOQ_ITEM_{3} AS BOQ_ITEM_DESCRIPTION, I.BOQ_ITEM_TYPE, I.BOQ_PARENT_ITEM_ID, I.LEVEL, I.QTY, I.UOM_ID, U.UOM_CODE, I.ESTIMATED_RATE, I.MAKE, I.MODEL FROM TENDER_BOQ TB JOIN BOQ_ITEM_DTL I ON I.BOQ_ITEM_ID = TB.BOQ_ITEM_ID LEFT JOIN UOM_MSTR U ON U.UOM_ID = I.UOM_ID) TENDER_BOQ WHERE TENDER_ID = {0} {2} ORDER BY BOQ_ITEM_ID
--#2@CTender.GetTenderComparisonDetails GetTenderComparisonDetails (BID_DETAILS): the fields {7} of the bid lines (TBD, of each bid's latest revision) of the vendors (TV, ORIGIN) of tender {0} (only the origins {1} when given), joined with the fragments {3}-{6}, {2} the caller's filter
SELECT {7} FROM TENDER_VENDORS TV JOIN ORIGIN ON ORIGIN.ORIGIN_ID = TV.ORIGIN_ID JOIN (SELECT D.TENDER_BID_DTL_ID, D.BID_ID, D.BOQ_ITEM_ID, D.RATE, D.AMOUNT, D.TAX_PERCENTAGE, D.TAX_AMOUNT, D.MAKE, D.MODEL, D.RATE AS VENDOR_RATE, D.AMOUNT AS VENDOR_AMOUNT, H.TENDER_VENDOR_ID FROM TENDER_BID_DTL D JOIN TENDER_BID_HDR H ON H.BID_ID = D.BID_ID AND H.BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = D.BID_ID)) TBD ON TBD.TENDER_VENDOR_ID = TV.TENDER_VENDOR_ID {3} {4} {5} {6} WHERE TV.TENDER_ID = {0} AND ('{1}' = '' OR TV.ORIGIN_ID = ANY (string_to_array('{1}', ',')::integer[])) {2} ORDER BY TV.ORIGIN_ID, TBD.BOQ_ITEM_ID
--#106@CTender.ValidateManageBidDetails ValidateManageBidDetails: the category of tender {0} (latest revision) and, for vendor origin {2} (user {1}) bidding in its auction, the winning amount (the lowest of the vendors' current bids: the total of each vendor's latest bid, a bid again in its session (ManageBidDetails) adding lines beside the earlier ones, so each BOQ item counting by its latest line) and the bounds of the next bid (the winning amount less the largest and the smallest decrement; before any bid, the auction's starting amount less them: the estimate of the tender's BOQ items, QTY (a null QTY counting as 1, as the bid's total counts it) times ESTIMATED_RATE)
SELECT T.TENDER_ID, T.CATEGORY, W.CURRENT_WINNG_AMOUNT, coalesce(W.CURRENT_WINNG_AMOUNT, E.START_AMOUNT) - coalesce(T.MAX_BID_DECREMENT, 0) AS NEXT_BID_MINIMUM_VALUE, coalesce(W.CURRENT_WINNG_AMOUNT, E.START_AMOUNT) - coalesce(T.MIN_BID_DECREMENT, 0) AS NEXT_BID_MAXIMUM_VALUE FROM TENDER_DTL T LEFT JOIN (SELECT TB.TENDER_ID, sum(coalesce(BI.QTY, 1) * BI.ESTIMATED_RATE) AS START_AMOUNT FROM TENDER_BOQ TB JOIN BOQ_ITEM_DTL BI ON BI.BOQ_ITEM_ID = TB.BOQ_ITEM_ID WHERE TB.TENDER_ID = {0} GROUP BY TB.TENDER_ID) E ON E.TENDER_ID = T.TENDER_ID LEFT JOIN (SELECT V.TENDER_ID, min(S.TOTAL) AS CURRENT_WINNG_AMOUNT FROM TENDER_VENDORS V JOIN (SELECT H.TENDER_VENDOR_ID, sum(D.AMOUNT) AS TOTAL FROM (SELECT TENDER_VENDOR_ID, max(BID_ID) AS BID_ID FROM TENDER_BID_HDR GROUP BY TENDER_VENDOR_ID) H JOIN TENDER_BID_DTL D ON D.BID_ID = H.BID_ID AND D.TENDER_BID_DTL_ID = (SELECT max(L.TENDER_BID_DTL_ID) FROM TENDER_BID_DTL L WHERE L.BID_ID = D.BID_ID AND L.BOQ_ITEM_ID = D.BOQ_ITEM_ID) GROUP BY H.TENDER_VENDOR_ID) S ON S.TENDER_VENDOR_ID = V.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} GROUP BY V.TENDER_ID) W ON W.TENDER_ID = T.TENDER_ID WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#101@CTender.ValidateManageBidDetails ValidateManageBidDetails: whether the auction of tender {0} is live now (IS_LIVE 1 between its bid start and end; {1} user, {2} vendor origin)
SELECT CASE WHEN T.BID_START_DATE <= now() AND now() < T.BID_END_DATE THEN 1 ELSE 0 END AS IS_LIVE FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#8@CTender.ReviseBid ValidateReviseBid, ReviseBid (GetTenderDetailForBid): bid {0} with its tender (reference, status at the latest revision) and vendor (origin, status)
SELECT B.BID_ID, B.BID_INT_REV_NO, V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, T.TENDER_REF_NO, T.TENDER_STATUS FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#3@CTender.ReviseBid ReviseBid (DeleteBidHeaderPartial): the rate split-up of the lines of bid {0}
DELETE FROM TENDER_BID_DTL_RATE_SPLITUP WHERE BID_ID = {0}
--#5@CTender.ReviseBid ReviseBid (DeleteBidVendorComm): the vendor's communications on bid {0}
DELETE FROM TENDER_BID_VENDOR_COMM WHERE BID_ID = {0}
--#2@CTender.ReviseBid ReviseBid (DeleteBidHeaderOtherCharges): the other charges of bid {0}
DELETE FROM TENDER_BID_OTHER_CHARGES WHERE BID_ID = {0}
--#4@CTender.ReviseBid ReviseBid (DeleteBidHeaderTC): the terms and conditions of bid {0}
DELETE FROM TENDER_BID_TC WHERE BID_ID = {0}
--#1@CTender.ReviseBid ReviseBid (DeleteBidHeaderCurrency): the currencies of bid {0}
DELETE FROM TENDER_BID_CURRENCY WHERE BID_ID = {0}
--#6@CTender.ReviseBid ReviseBid (DeleteTenderBid): the lines of bid {0}
DELETE FROM TENDER_BID_DTL WHERE BID_ID = {0}
--#9@CTender.ReviseBid ReviseBid (S_UpdateTenderBid): the header of bid {1} at its latest revision takes the SET list {0}
UPDATE TENDER_BID_HDR SET {0} WHERE BID_ID = {1} AND BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = {1})
--#47@CTender.ValidateManageBidDetails ValidateManageBidDetails: bid {0} with the status of its vendor and of its tender (latest revision), the tender's category; IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT B.BID_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, T.TENDER_STATUS, T.CATEGORY, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#69@CTender.ValidateManageBidDetails ValidateManageBidDetails: the lines of bid {1} for the BOQ items {0} (comma separated) that are revised
SELECT D.TENDER_BID_DTL_ID, D.BOQ_ITEM_ID FROM TENDER_BID_DTL D WHERE D.BID_ID = {1} AND D.BOQ_ITEM_ID IN ({0})
--#1007@CTender.PublishTender PublishTender: the vendor row of origin {2} on tender {1} takes the SET list {0}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#1002 ObsoleteTender: the closing statement of the obsoleting of tender {0} (after #1001 wrote its status Obsoleted): its latest revision is marked edited now, as #1022 closes a publishing
UPDATE TENDER_DTL SET LAST_EDITED_ON = getdate() WHERE TENDER_ID = {0} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#1022 PublishTender, ReviseTender: the closing statement of the change of tender {0}: its latest revision is marked edited now
UPDATE TENDER_DTL SET LAST_EDITED_ON = getdate() WHERE TENDER_ID = {0} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#1@CTender.ManageVendor ValidateManageTenderManagementTeam (CHECK_AUTH_USER_ID): how many of the users {0} (comma separated) are resources of project {1}, as COUNT
SELECT count(DISTINCT U.USER_ID) AS "COUNT" FROM USER_MSTR U JOIN ORDER_RESOURCES R ON R.LOGIN_NAME = U.LOGIN_NAME WHERE U.USER_ID IN ({0}) AND R.ORDER_ID = {1}
--#2@CTender.ManageVendor ValidateManageTenderManagementTeam (CHECK_AUTH_USER_ID_TENDER_TEAM): how many of the users {1} (comma separated) are already on the management team of tender {0}, as COUNT
SELECT count(*) AS "COUNT" FROM TENDER_MANAGEMENT_TEAM WHERE TENDER_ID = {0} AND USER_ID IN ({1})
--#1@CTender.ManageTenderAttachments ManageTenderAttachments, ValidateManageBOQ (TENDER_GET_TENDER): revision, project, status and category of tender {0} at its latest revision
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#3@CTender.ManageTenderAttachments ValidateManageBOQ (TENDER_GET_TENDER_BOQ_BY_TENDER_BOQ_ID): the tender of BOQ line {0} with its project, status and category (latest revision)
SELECT B.TENDER_BOQ_ID, B.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_BOQ B JOIN TENDER_DTL T ON T.TENDER_ID = B.TENDER_ID WHERE B.TENDER_BOQ_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1@CTender.GetTenderComparisonDetails GetTenderComparisonDetails (GET_MIN_VENDOR_BID_RATE_AMOUNT, joined into BID_DETAILS as MV): per tender and BOQ item, the lowest rate and amount bid on the item (each bid's latest revision) by the vendors compared (the origins {0}; every vendor when none is given)
LEFT JOIN (SELECT V.TENDER_ID, D.BOQ_ITEM_ID, min(D.RATE) AS MIN_VENDOR_RATE, min(D.AMOUNT) AS MIN_VENDOR_AMOUNT FROM TENDER_BID_DTL D JOIN TENDER_BID_HDR H ON H.BID_ID = D.BID_ID AND H.BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = D.BID_ID) JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = H.TENDER_VENDOR_ID WHERE ('{0}' = '' OR V.ORIGIN_ID = ANY (string_to_array('{0}', ',')::integer[])) GROUP BY V.TENDER_ID, D.BOQ_ITEM_ID) MV ON MV.TENDER_ID = TV.TENDER_ID AND MV.BOQ_ITEM_ID = TBD.BOQ_ITEM_ID
--#68@CTender.ValidateManageBidDetails ValidateManageBidDetails: the rate types {0} (comma separated) of a bid line's rate split-up that RATE_TYPE_MASTER holds, one row each
SELECT RATE_TYPE_ID FROM RATE_TYPE_MASTER WHERE RATE_TYPE_ID IN ({0})
--#20@CTender.ValidateInviteTender ValidateInviteTender: the vendor row of origin {0} on tender {1}, with the vendor's code, name, default user and that user's mail (VENDOR_STATUS, DEFAULT_USER_ID, EXT_MAIL_ID, ORIGIN_CODE, ORIGIN_NAME)
SELECT V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, O.ORIGIN_CODE, O.ORIGIN_NAME, O.DEFAULT_USER_ID, U.EXT_MAIL_ID FROM TENDER_VENDORS V
INNER JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID LEFT JOIN USER_MSTR U ON U.USER_ID = O.DEFAULT_USER_ID WHERE V.ORIGIN_ID = {0} AND V.TENDER_ID = {1}
--#125 GenerateBidEvaluatorsOTP: whether tender {0} has bid evaluators, the ones its codes were just made for (CNT 1; the generation time is then written on the tender)
SELECT CASE WHEN EXISTS (SELECT 1 FROM TENDER_BID_EVALUATORS E WHERE E.TENDER_ID = {0}) THEN 1 ELSE 0 END AS CNT
--#1026 ValidateBidEvaluatorsOTP: evaluator {2} of tender {1} takes the SET list {0} (the time the evaluator's OTP was validated)
UPDATE TENDER_BID_EVALUATORS SET {0} WHERE TENDER_ID = {1} AND USER_ID = {2}
--#1027 ValidateBidEvaluatorsOTP: tender {0} is marked BID_EVAL_OTP_VERIFIED 1 once every bid evaluator of it has validated an OTP
UPDATE TENDER_DTL SET BID_EVAL_OTP_VERIFIED = 1 WHERE TENDER_ID = {0} AND EXISTS (SELECT 1 FROM TENDER_BID_EVALUATORS E WHERE E.TENDER_ID = {0}) AND NOT EXISTS (SELECT 1 FROM TENDER_BID_EVALUATORS E WHERE E.TENDER_ID = {0} AND E.BID_EVAL_OTP_VALIDATED_ON IS NULL)
--#124 ValidateBidEvaluatorsOTP: the bid evaluators of tender {0} with their external mail address (told once all have validated)
SELECT TENDER_ID, USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID, BID_EVAL_OTP_VALIDATED_ON FROM (SELECT E.TENDER_ID, E.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.EXT_MAIL_ID, E.BID_EVAL_OTP_VALIDATED_ON FROM TENDER_BID_EVALUATORS E JOIN USER_MSTR U ON U.USER_ID = E.USER_ID WHERE E.TENDER_ID = {0}) V ORDER BY USER_ID
--#2@CTender.ValidateManageBidAttachments ValidateManageBidAttachments (GetTenderStatusByTenderID, given the bid's id): bid {0} with the status of its vendor and of its tender (latest revision); IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT B.BID_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, T.TENDER_STATUS, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#1@CTender.ValidateManageBidAttachments ValidateManageBidAttachments (GetBidAttachmentsByAttachmentIds): the bid attachments {0} (comma separated), one row each
SELECT A.BID_ATTACHMENT_ID, A.BID_ID, A.FILE_ID, A.DESCRIPTION FROM TENDER_BID_ATTACHMENTS A WHERE A.BID_ATTACHMENT_ID = ANY (string_to_array('{0}', ',')::integer[])
--#1@CTender.GetTenderVendorList ManageBidAttachments (UpdateBidAttachment): bid attachment {1} takes the SET list {0}
UPDATE TENDER_BID_ATTACHMENTS SET {0} WHERE BID_ATTACHMENT_ID = {1}
--#2@CTender.GetTenderVendorList ManageBidAttachments (DestroyBidAttachment): removes bid attachment {0}
DELETE FROM TENDER_BID_ATTACHMENTS WHERE BID_ATTACHMENT_ID = {0}
--#2@CTender.ManageTenderAttachments ManageTenderAttachments (TENDER_GET_TENDER_ATTACHMENT_BY_ATTACHMENT_ID): the tender of tender attachment {0} and its latest revision
SELECT A.TENDER_ATTACHMENT_ID, A.TENDER_ID, T.INT_REV_NO FROM TENDER_ATTACHMENTS A JOIN TENDER_DTL T ON T.TENDER_ID = A.TENDER_ID WHERE A.TENDER_ATTACHMENT_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#5@CTender.ManageTenderAttachments ManageTenderAttachments (TENDER_UPDATE_TENDER_ATTACHMENT): tender attachment {1} takes the SET list {0}
UPDATE TENDER_ATTACHMENTS SET {0} WHERE TENDER_ATTACHMENT_ID = {1}
--#67@CTender.ValidateManageBidDetails ValidateManageBidDetails: the BOQ items {0} (comma separated) of a bid's new lines that exist, one row each
SELECT BOQ_ITEM_ID FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID IN ({0})
--#82@CTender.ValidateManageBidDetails ValidateManageBidDetails: the lines bid {1} already holds for the BOQ items {0} (comma separated) of its new lines
SELECT D.TENDER_BID_DTL_ID, D.BOQ_ITEM_ID FROM TENDER_BID_DTL D WHERE D.BID_ID = {1} AND D.BOQ_ITEM_ID IN ({0})
--#88@CTender.ValidateManageBidDetails ValidateManageBidDetails (a reverse auction, TenderTypes.OVERALL): the BOQ items {0} (comma separated) of a bid's new lines that tender {1} holds, with their quantity (QTY), one row each
SELECT TB.BOQ_ITEM_ID, BI.QTY FROM TENDER_BOQ TB JOIN BOQ_ITEM_DTL BI ON BI.BOQ_ITEM_ID = TB.BOQ_ITEM_ID WHERE TB.TENDER_ID = {1} AND TB.BOQ_ITEM_ID IN ({0})
--#70@CTender.ValidateManageBidDetails ValidateManageBidDetails: the rate types {0} (comma separated) that the rate split-up of item {1} of bid {2} holds, one row each (the split-ups a revised line revises)
SELECT DISTINCT S.RATE_TYPE_ID FROM TENDER_BID_DTL_RATE_SPLITUP S WHERE S.RATE_TYPE_ID IN ({0}) AND S.BOQ_ITEM_ID = {1} AND S.BID_ID = {2}
--#10@CTender.ManageBOQ ManageBOQ: the tender of BOQ line {0} and its latest revision (TENDER_ID, INT_REV_NO)
SELECT B.TENDER_BOQ_ID, B.TENDER_ID, T.INT_REV_NO FROM TENDER_BOQ B JOIN TENDER_DTL T ON T.TENDER_ID = B.TENDER_ID WHERE B.TENDER_BOQ_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#2034@CTender.ValidateSubmitTender (ManageTenderBidEvaluators, operation 50): removes user {1} from the bid evaluators of tender {0}
DELETE FROM TENDER_BID_EVALUATORS WHERE TENDER_ID = {0} AND USER_ID = {1}
--#1008 UpdateRecommendationAttachment: recommendation attachment {1} takes the SET list {0} (its DESCRIPTION)
UPDATE TENDER_RECOMMENDATION_ATTACHMENTS SET {0} WHERE RECOMMENDATION_ATTACHMENT_ID = {1}
--#41 RemoveRecommendationAttachment: the stored file of recommendation attachment {0} (OBJECT_ID, a FILE_ID), read before the row goes; a file attachment is the one AddRecommendationAttachment writes without a document revision (OBJECT_REV_NO)
SELECT A.OBJECT_ID FROM TENDER_RECOMMENDATION_ATTACHMENTS A WHERE A.RECOMMENDATION_ATTACHMENT_ID = {0} AND A.OBJECT_REV_NO IS NULL AND A.OBJECT_ID > 0
--#2018 RemoveRecommendationAttachment: recommendation attachment {0} is taken off
DELETE FROM TENDER_RECOMMENDATION_ATTACHMENTS WHERE RECOMMENDATION_ATTACHMENT_ID = {0}
--#1004@CTender.ManageBOQ ManageBOQ: the change of tender BOQ line {0} (run for a new and a changed line, which carry only ids): the latest revision of the line's tender is marked edited now
UPDATE TENDER_DTL SET LAST_EDITED_ON = getdate() WHERE TENDER_ID = (SELECT B.TENDER_ID FROM TENDER_BOQ B WHERE B.TENDER_BOQ_ID = {0}) AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R JOIN TENDER_BOQ B ON B.TENDER_ID = R.TENDER_ID WHERE B.TENDER_BOQ_ID = {0})
--#1003@CTender.ManageBOQ ManageBOQ: the BOQ item of tender BOQ line {0} is flagged as put on a tender ({1} 1, a new line) or taken off it ({1} 0, a removed line, before #2010 takes the line off)
UPDATE BOQ_ITEM_DTL SET TENDER_FLAG = {1} WHERE BOQ_ITEM_ID = (SELECT B.BOQ_ITEM_ID FROM TENDER_BOQ B WHERE B.TENDER_BOQ_ID = {0})
--#2010@CTender.ManageBOQ ManageBOQ: removes tender BOQ line {0}
DELETE FROM TENDER_BOQ WHERE TENDER_BOQ_ID = {0}
--#12 GetTenderRevisions (TENDER_REVISION): the revisions of tender {0}, one row per internal revision of its header, the latest first (ReviseTender #3001 writes each new one), {1} the caller's filter
SELECT T.TENDER_ID, T.INT_REV_NO, T.REVISION, T.TENDER_REF_NO, T.TENDER_DESCRIPTION, T.CATEGORY, T.TENDER_STATUS, T.ORDER_ID, T.DRAFT_BY, D.USER_NAME AS DRAFT_BY_NAME, T.DRAFT_ON, T.REVISED_BY, R.USER_NAME AS REVISED_BY_NAME, T.REVISED_ON, T.LAST_EDITED_BY, T.LAST_EDITED_ON FROM TENDER_DTL T LEFT JOIN USER_MSTR D ON D.USER_ID = T.DRAFT_BY LEFT JOIN USER_MSTR R ON R.USER_ID = T.REVISED_BY WHERE T.TENDER_ID = {0} {1} ORDER BY T.INT_REV_NO DESC
--#3001 ReviseTender: the header of tender {0} at its latest revision is copied into the next internal revision by user {1} at {2}; #1001 then writes the revision's status, number and reviser on the copy, and the earlier revision stays as it was (GetTenderDetails #2 and GetTenderRevisions #12 read both)
INSERT INTO TENDER_DTL (TENDER_ID, ORDER_ID, TENDER_REF_NO, INT_REV_NO, REVISION, TENDER_DESCRIPTION, CATEGORY, TENDER_STATUS, EXTENDED_STATUS, BID_SUBMISSION_DATE, TENDER_CLOSING_DATE, BID_OPENING_DATE, BID_START_DATE, BID_END_DATE, COST_CODE_ID, TASK_ID, CURRENCY_ID, REMARKS, SESSION_TIME, MIN_BID_DECREMENT, MAX_BID_DECREMENT, BID_EVAL_OTP_VERIFIED, DRAFT_BY, DRAFT_ON, LAST_EDITED_BY, LAST_EDITED_ON, SESSION_ID, BID_OPENED_BY, BID_OPENED_ON, BID_EVAL_OTP_GENERATED_ON, NEXT_BID_END_DATE, CREATED_BY, CREATED_ON, PUBLISHED_BY, PUBLISHED_ON) SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_REF_NO, T.INT_REV_NO + 1, coalesce(T.REVISION, '00'), T.TENDER_DESCRIPTION, T.CATEGORY, T.TENDER_STATUS, T.EXTENDED_STATUS, T.BID_SUBMISSION_DATE, T.TENDER_CLOSING_DATE, T.BID_OPENING_DATE, T.BID_START_DATE, T.BID_END_DATE, T.COST_CODE_ID, T.TASK_ID, T.CURRENCY_ID, T.REMARKS, T.SESSION_TIME, T.MIN_BID_DECREMENT, T.MAX_BID_DECREMENT, T.BID_EVAL_OTP_VERIFIED, T.DRAFT_BY, T.DRAFT_ON, {1}, '{2}', T.SESSION_ID, T.BID_OPENED_BY, T.BID_OPENED_ON, T.BID_EVAL_OTP_GENERATED_ON, T.NEXT_BID_END_DATE, T.CREATED_BY, T.CREATED_ON, T.PUBLISHED_BY, T.PUBLISHED_ON FROM TENDER_DTL T WHERE T.TENDER_ID = {0} AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#3002 ReviseTender: the bid evaluators of tender {0} validate their OTP again on the new revision (user {1}, {2}), as #1001 clears the revision's BID_EVAL_OTP_GENERATED_ON and BID_EVAL_OTP_VERIFIED that #125/#1027 write from them
UPDATE TENDER_BID_EVALUATORS SET BID_EVAL_OTP_VALIDATED_ON = NULL WHERE TENDER_ID = {0}
--#3003 ReviseTender: the bid settings of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #9 reads them by the tender alone, so the new revision keeps them as they stand and nothing is copied
SELECT count(*) AS CNT FROM TENDER_SETTINGS WHERE TENDER_ID = {0}
--#3004 ReviseTender: the specialisations of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #4 reads them by the tender alone, so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_SPECIALISATION WHERE TENDER_ID = {0}
--#3005 ReviseTender: the locations of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #5 reads them by the tender alone, so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_LOCATION WHERE TENDER_ID = {0}
--#3006 ReviseTender: the internal distribution list of tender {0} (user {1}, {2}) holds no revision: GetTenderDetails #3 reads it by the tender alone, so the new revision keeps it and nothing is copied
SELECT count(*) AS CNT FROM TENDER_INT_DISTRIBUTION_LIST WHERE TENDER_ID = {0}
--#3007 ReviseTender: the attachments of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #6 reads them by the tender alone, so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_ATTACHMENTS WHERE TENDER_ID = {0}
--#3008 ReviseTender: the BOQ lines of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #7/#26 read them by the tender alone, so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_BOQ WHERE TENDER_ID = {0}
--#3009 ReviseTender: the vendors of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #8 reads them by the tender alone (their bids carry the tender revision, TENDER_INT_REV_NO), so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_VENDORS WHERE TENDER_ID = {0}
--#3010 ReviseTender: the management team of tender {0} (user {1}, {2}) holds no revision: GetTenderDetails #127 reads it by the tender alone, so the new revision keeps it and nothing is copied
SELECT count(*) AS CNT FROM TENDER_MANAGEMENT_TEAM WHERE TENDER_ID = {0}
--#3016 ReviseTender: the bid evaluators of tender {0} (user {1}, {2}) hold no revision: GetTenderDetails #128 reads them by the tender alone, so the new revision keeps them (#3002 cleared their OTP validation) and nothing is copied
SELECT count(*) AS CNT FROM TENDER_BID_EVALUATORS WHERE TENDER_ID = {0}
--#3017 ReviseTender: the stage document templates of tender {0} (user {1}, {2}) hold no revision: they are kept by the tender alone, so the new revision keeps them and nothing is copied
SELECT count(*) AS CNT FROM TENDER_STAGE_DOC_TEMPLATES WHERE TENDER_ID = {0}
--#1028 ReviseTender: the reset after the revision of tender {0} (after #1001 cleared the revision's bid opening and OTP): its vendors submit again on the new revision, so their submission time is cleared, as RePublishTender clears it on the vendor row (their bids of the earlier revision keep TENDER_INT_REV_NO)
UPDATE TENDER_VENDORS SET SUBMITTED_ON = NULL WHERE TENDER_ID = {0}
--#1025@CTender.DraftTender DraftTender: the closing statement after the BOQ of new tender {0} is saved (ManageBOQ): its latest revision is marked edited now, as #1022 closes a publishing
UPDATE TENDER_DTL SET LAST_EDITED_ON = getdate() WHERE TENDER_ID = {0} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#4012@CTender.GetVendorBidRoomDetails ManageReviseBidSession (To Update Bid Header): bid {0}, bid again in the live session of its auction (ManageBidDetails, before its new lines are written beside the earlier ones), records at its latest revision the session it is bid in now (counted as UpdateSessionStatus #85 counts it, which #113 reads for a challenged session) and is marked edited now
UPDATE TENDER_BID_HDR SET SESSION_ID = coalesce((SELECT floor(extract(epoch FROM now() - T.BID_START_DATE) / (T.SESSION_TIME * 60))::integer + 1 FROM TENDER_VENDORS V JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID WHERE V.TENDER_VENDOR_ID = TENDER_BID_HDR.TENDER_VENDOR_ID AND T.SESSION_TIME > 0 AND T.BID_START_DATE <= now() ORDER BY T.INT_REV_NO DESC LIMIT 1), SESSION_ID), LAST_EDITED_ON = getdate() WHERE BID_ID = {0} AND BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = {0})
--#4013@CTender.GetVendorBidRoomDetails ManageReviseBidSession (To Update Bid Staus): the vendor row of bid {0} records when its latest bid came in (SUBMITTED_ON, as SubmitBid #5312 writes it on the vendor row); its VENDOR_STATUS stays
UPDATE TENDER_VENDORS SET SUBMITTED_ON = getdate() WHERE TENDER_VENDOR_ID = (SELECT B.TENDER_VENDOR_ID FROM TENDER_BID_HDR B WHERE B.BID_ID = {0} LIMIT 1)
--#2024@CTender.GetVendorBidRoomDetails ManageReviseBidSession (To mark Read a Bid): user {1}, who bid again on bid {0}, is marked current in the bid room of its tender (LIVE_ON now on the participant row EnterBidRoom writes; none when the user is not in the room)
UPDATE TENDER_BID_PARTICIPANTS SET LIVE_ON = getdate() WHERE USER_ID = {1} AND TENDER_ID = (SELECT V.TENDER_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE B.BID_ID = {0} LIMIT 1)
