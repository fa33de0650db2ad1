--#2 GetSystemConfiguration: how files travel between servers (FILE_TRANSPORT: 0 client, 1 HTTP)
SELECT FILE_TRANSPORT FROM SYS_CONFIG
--#1 GetChunkSizeConfiguration: the size of the chunks files travel in between servers
SELECT FILE_CHUNK_SIZE FROM SYS_CONFIG
