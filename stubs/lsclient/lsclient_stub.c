/*
 * Stand-in for the native licence-server client library lsclient.dll, built as liblsclient.so
 * so that the LSClientAPI wrapper can run where the real library and server cannot be had.
 * It stands for a licence server that always refuses: creating a client gives a session handle
 * and destroying it frees it, but every call that needs the server answers with a refusal code
 * (the LSCLIENT_ codes of the wrapper's ErrorCodes). Nothing here grants a licence or accepts
 * a login. It holds only the exports the wrapper calls, with the signatures of its DllImports.
 * A call without a session (a null handle) answers LSCLIENT_NOTINITIALIZED. No connection is
 * opened: a session keeps only the port it was given.
 */
#include <stdlib.h>

#define LSCLIENT_INVALIDARGS     1
#define LSCLIENT_OUTOFMEMORY     2
#define LSCLIENT_UNSUPPORTEDDB   3
#define LSCLIENT_NOCONNECTION   24
#define LSCLIENT_NOLICENSE      25
#define LSCLIENT_UNKNOWNUSER    26
#define LSCLIENT_NOTINITIALIZED 28

struct lsclient_session
{
    int lsPort;
};

int CreateLSClient(void **clientHandle, const char *lsHost, int lsPort, const char *lsPassword,
                   unsigned int appType, unsigned int version, const char *serverUUID)
{
    struct lsclient_session *session;

    if (clientHandle == NULL)
        return LSCLIENT_INVALIDARGS;
    session = calloc(1, sizeof(struct lsclient_session));
    if (session == NULL)
        return LSCLIENT_OUTOFMEMORY;
    session->lsPort = lsPort;
    *clientHandle = session;
    return 0;
}

int DestroyLSClient(void *clientHandle)
{
    if (clientHandle == NULL)
        return LSCLIENT_NOTINITIALIZED;
    free(clientHandle);
    return 0;
}

/* No licence is handed out; serviceTarget is left as the caller set it. */
int LSClientProductStartup(void *clientHandle, const char *rdbmsXML, unsigned int appListenPort,
                           char **serviceTarget)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_NOLICENSE;
}

int LSClientProductUpdate(void *clientHandle, const char *rdbmsXML)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_NOLICENSE;
}

/* No licence was checked out, so there is nothing to return. */
int LSClientProductShutdown(void *clientHandle)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : 0;
}

int LSClientVerifyCredentials(void *clientHandle, const char *username, const char *password)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_UNKNOWNUSER;
}

int LSClientVerifySSOCredentials(void *clientHandle, const unsigned char *credentialsBuffer,
                                 int credentialsLen)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_UNKNOWNUSER;
}

int LSClientIsVersionCompatible(void *clientHandle, int versionRequested)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_UNSUPPORTEDDB;
}

/* versionString is left as the caller set it. */
int LSClientGetLSVersionString(void *clientHandle, char **versionString)
{
    return clientHandle == NULL ? LSCLIENT_NOTINITIALIZED : LSCLIENT_NOCONNECTION;
}

void LSClientFreeString(char *str)
{
    free(str);
}
