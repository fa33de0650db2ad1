--#79 IsExternalLink (routing): how many external stages of the workflow runs of an object have been acted on (none: the first approval of the external workflow is not reached) ({0} object id)
SELECT count(*) AS CNT FROM WF_RUN_STAGES S WHERE S.OBJECT_ID = {0} AND S.IS_EXTERNAL = 1 AND S.STATUS <> 0
