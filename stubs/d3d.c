/* Stand-in for Direct3D 9 (d3d9.dll) and D3DX (d3dx9_43.dll): the D3DX math the program calls,
 * computed for real, and plain COM objects (Direct3D, device, sprite, texture, mesh, buffers)
 * whose vtables hold QueryInterface, AddRef, Release and the slots the program calls. Nothing is
 * drawn: a renderer is not rebuilt. COM methods and D3DX functions are stdcall, as on Windows. */
#include <fcntl.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WINAPI __attribute__((stdcall))

typedef struct { void **vtable; unsigned refs; } Object;

static long WINAPI QueryInterface(Object *self, const void *iid, void **out)
{
    (void)iid;
    self->refs++;
    *out = self;
    return 0;
}

static unsigned WINAPI AddRef(Object *self) { return ++self->refs; }

static unsigned WINAPI Release(Object *self)
{
    unsigned refs = --self->refs;
    if (refs == 0)
        free(self);
    return refs;
}

static void *unknown_vtable[] = { QueryInterface, AddRef, Release };

static Object *make_object(void **vtable)
{
    Object *object = calloc(1, sizeof *object);
    object->vtable = vtable;
    object->refs = 1;
    return object;
}

enum { D3D_OK = 0, D3DERR_INVALIDCALL = (long)0x8876086C, D3DXERR_INVALIDDATA = (long)0x88760B59 };

/* IDirect3D9::CreateDevice, slot 16: the present parameters give the back buffer size (0 and 1)
 * and whether the device is windowed (8). */
static long WINAPI CreateDevice(Object *self, unsigned adapter, int type, void *window, unsigned flags,
                                const int *parameters, Object **device)
{
    (void)self;
    if (device == NULL || parameters == NULL)
        return D3DERR_INVALIDCALL;
    *device = make_object(unknown_vtable);
    fprintf(stderr, "d3d9: device made on adapter %u, type %d, flags 0x%x, %s\n", adapter, type, flags,
            parameters[8] ? "windowed" : "full screen");
    (void)window;
    return D3D_OK;
}

static void *direct3d_vtable[17] = { QueryInterface, AddRef, Release, [16] = CreateDevice };

Object *WINAPI Direct3DCreate9(unsigned sdk_version)
{
    return sdk_version == 32 ? make_object(direct3d_vtable) : NULL;
}

long WINAPI D3DXCreateSprite(Object *device, Object **sprite)
{
    if (device == NULL || sprite == NULL)
        return D3DERR_INVALIDCALL;
    *sprite = make_object(unknown_vtable);
    return D3D_OK;
}

long WINAPI D3DXCreateTextureFromFileA(Object *device, const char *file, Object **texture)
{
    if (device == NULL || file == NULL || texture == NULL)
        return D3DERR_INVALIDCALL;
    if (access(file, R_OK) != 0)
        return D3DXERR_INVALIDDATA;
    *texture = make_object(unknown_vtable);
    return D3D_OK;
}

/* Loads an .x file: the mesh, the adjacency, materials and effect-instances buffers, and the
 * number of Material templates that the file holds. */
long WINAPI D3DXLoadMeshFromXA(const char *file, unsigned options, Object *device, Object **adjacency,
                               Object **materials, Object **effects, unsigned *material_count, Object **mesh)
{
    (void)options;
    if (file == NULL || device == NULL || mesh == NULL)
        return D3DERR_INVALIDCALL;
    int input = open(file, O_RDONLY);
    if (input < 0)
        return D3DXERR_INVALIDDATA;
    static const char tag[] = "Material ";
    char chunk[4096];
    unsigned count = 0, matched = 0;
    ssize_t got;
    while ((got = read(input, chunk, sizeof chunk)) > 0)
        for (ssize_t i = 0; i < got; i++) {
            matched = chunk[i] == tag[matched] ? matched + 1 : chunk[i] == tag[0];
            if (matched == sizeof tag - 1) {
                count++;
                matched = 0;
            }
        }
    close(input);
    if (adjacency) *adjacency = make_object(unknown_vtable);
    if (materials) *materials = make_object(unknown_vtable);
    if (effects) *effects = make_object(unknown_vtable);
    if (material_count) *material_count = count;
    *mesh = make_object(unknown_vtable);
    return D3D_OK;
}

float *WINAPI D3DXMatrixTranslation(float *out, float x, float y, float z)
{
    memset(out, 0, 16 * sizeof *out);
    out[0] = out[5] = out[10] = out[15] = 1.0f;
    out[12] = x;
    out[13] = y;
    out[14] = z;
    return out;
}

/* The unit quaternion (x, y, z, w) of the rotation in a row-vector matrix, as D3DX builds it. */
float *WINAPI D3DXQuaternionRotationMatrix(float *out, const float *m)
{
#define M(row, column) m[(row) * 4 + (column)]
    float trace = M(0, 0) + M(1, 1) + M(2, 2);
    if (trace > 0.0f) {
        float s = sqrtf(trace + 1.0f) * 2.0f;
        out[3] = 0.25f * s;
        out[0] = (M(1, 2) - M(2, 1)) / s;
        out[1] = (M(2, 0) - M(0, 2)) / s;
        out[2] = (M(0, 1) - M(1, 0)) / s;
    } else if (M(0, 0) > M(1, 1) && M(0, 0) > M(2, 2)) {
        float s = sqrtf(1.0f + M(0, 0) - M(1, 1) - M(2, 2)) * 2.0f;
        out[3] = (M(1, 2) - M(2, 1)) / s;
        out[0] = 0.25f * s;
        out[1] = (M(0, 1) + M(1, 0)) / s;
        out[2] = (M(0, 2) + M(2, 0)) / s;
    } else if (M(1, 1) > M(2, 2)) {
        float s = sqrtf(1.0f + M(1, 1) - M(0, 0) - M(2, 2)) * 2.0f;
        out[3] = (M(2, 0) - M(0, 2)) / s;
        out[0] = (M(0, 1) + M(1, 0)) / s;
        out[1] = 0.25f * s;
        out[2] = (M(1, 2) + M(2, 1)) / s;
    } else {
        float s = sqrtf(1.0f + M(2, 2) - M(0, 0) - M(1, 1)) * 2.0f;
        out[3] = (M(0, 1) - M(1, 0)) / s;
        out[0] = (M(0, 2) + M(2, 0)) / s;
        out[1] = (M(1, 2) + M(2, 1)) / s;
        out[2] = 0.25f * s;
    }
#undef M
    return out;
}
