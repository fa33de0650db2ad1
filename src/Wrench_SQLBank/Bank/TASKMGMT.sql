--#5 GetDefaultMailMessage (CWorkflow.GetDefaultMailMessage): the task a workflow mail tells of ({0} TASK_ID): its name (Object_Number), its project (OrderNumber, OrderName), the description of its system (GROUP_DESC) and area (AREA_DESCRIPTION), and the number and client number of the document it delivers (DOC_NO, CLIENT_DOC_NO: its first linked output document, WBS_OBJECTS LINK_TYPE 0)
SELECT D.TASK_NAME AS Object_Number, O.ORDER_NO AS OrderNumber, O.ORDER_DESCRIPTION AS OrderName, OS.DESCRIPTION AS GROUP_DESC, OA.AREA_DESCRIPTION,
    DI.DOC_NO, DI.CLIENT_DOC_NO
FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID
    LEFT JOIN ORDER_SYSTEM OS ON OS.ORDER_ID = H.ORDER_ID AND OS.ORD_SYS_ID = D.SYSTEM_ID LEFT JOIN ORDER_AREA OA ON OA.ORDER_ID = H.ORDER_ID AND OA.ORD_AREA_ID = D.AREACODE_ID
    LEFT JOIN DOC_INFO DI ON DI.IDOC_ID = (SELECT min(W.OBJECT_ID) FROM WBS_OBJECTS W WHERE W.TASK_ID = D.TASK_ID AND W.OBJECT_TYPE = 0 AND W.LINK_TYPE = 0)
WHERE D.TASK_ID = {0}
--#110@CDocument.LinkDocument LinkDocument: the tasks that follow the linked document (WBS_OBJECTS keeps a document as object type 0), whose scheduled process is asked for ({0} IDOC_ID)
SELECT DISTINCT TASK_ID FROM WBS_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0}
