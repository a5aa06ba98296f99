/* A plain stand-in for Windows' COM runtime (ole32.dll), for a machine without Windows: it holds
 * only the calls that this project makes. Class objects registered by one process are kept in a
 * table in that process; there is no marshalling between processes, no apartments and no security. */
#include <stdint.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct IUnknown IUnknown;
typedef struct
{
    HRESULT (*QueryInterface)(IUnknown *self, const GUID *iid, void **object);
    uint32_t (*AddRef)(IUnknown *self);
    uint32_t (*Release)(IUnknown *self);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *vtbl; };

#define S_OK 0
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define MAX_CLASS_OBJECTS 64

static struct { GUID clsid; IUnknown *object; uint32_t cookie; } registered[MAX_CLASS_OBJECTS];
static uint32_t last_cookie;

HRESULT CoInitializeSecurity(void *descriptor, int32_t auth_count, void *auth_services, void *reserved1,
                             uint32_t authn_level, uint32_t imp_level, void *auth_list,
                             uint32_t capabilities, void *reserved3)
{
    return S_OK;
}

HRESULT CoInitializeEx(void *reserved, uint32_t coinit)
{
    return S_OK;
}

HRESULT CoRegisterClassObject(const GUID *clsid, IUnknown *object, uint32_t context, uint32_t flags,
                              uint32_t *cookie)
{
    for (int i = 0; i < MAX_CLASS_OBJECTS; i++)
        if (registered[i].object == NULL)
        {
            registered[i].clsid = *clsid;
            registered[i].object = object;
            registered[i].cookie = *cookie = ++last_cookie;
            object->vtbl->AddRef(object);
            return S_OK;
        }
    return E_OUTOFMEMORY;
}

HRESULT CoRevokeClassObject(uint32_t cookie)
{
    for (int i = 0; i < MAX_CLASS_OBJECTS; i++)
        if (registered[i].object != NULL && registered[i].cookie == cookie)
        {
            IUnknown *object = registered[i].object;
            registered[i].object = NULL;
            object->vtbl->Release(object);
            return S_OK;
        }
    return E_INVALIDARG;
}

HRESULT CoGetClassObject(const GUID *clsid, uint32_t context, void *server_info, const GUID *iid, void **object)
{
    for (int i = 0; i < MAX_CLASS_OBJECTS; i++)
        if (registered[i].object != NULL && memcmp(&registered[i].clsid, clsid, sizeof(GUID)) == 0)
            return registered[i].object->vtbl->QueryInterface(registered[i].object, iid, object);
    *object = NULL;
    return REGDB_E_CLASSNOTREG;
}
