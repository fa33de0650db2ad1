--#344@CTimeSheet.ApproveTimeRequest ApproveTimeRequest: the approved time requests {0} with their requesters, ranked by requester (RNK, one mail per requester)
SELECT R.REQUEST_ID, R.USER_ID, DENSE_RANK() OVER (ORDER BY R.USER_ID) AS RNK FROM TSHT_REQUEST R WHERE R.REQUEST_ID IN ({0})
