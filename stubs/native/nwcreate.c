/* Stand-in for the host's native file-loader API (the LiNwc* functions the plug-in calls), with
 * the host side the host program calls: it runs the loader a plug-in registered for a file
 * extension, then the callbacks of the external links the loader made: geometry (loaded and
 * unloaded), render with a render context that collects the drawn points, and pick with a pick
 * context that keeps the picked point. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;
typedef struct Link Link;
typedef struct ExternalGeometry ExternalGeometry;
typedef struct RenderContext RenderContext;
typedef struct PickContext PickContext;
typedef void (*GeometryCb)(Link *, ExternalGeometry *);
typedef void (*RenderCb)(Link *, ExternalGeometry *, RenderContext *);
typedef unsigned char (*PickCb)(Link *, ExternalGeometry *, PickContext *);

struct Link {
    char name[128];
    void *userData;
    GeometryCb geometry, geometrySecond;
    RenderCb render;
    PickCb pick;
};

struct ExternalGeometry {
    wchar16 uri[1024];
    char fileLoader[128], linkName[128];
    void *userData;
    double min[3], max[3], translation[3];
    unsigned vertexProperties, numPrimitives, primitiveTypes;
    Link *link;
};

/* A node; a geometry node holds the external geometries streamed into it. */
typedef struct Node {
    wchar16 userName[128];
    char internalName[128];
    ExternalGeometry *geometries[16];
    int numGeometries;
} Node;

typedef struct Stream { Node *node; double translation[3]; } Stream;

#define MAX_LINKS 16
#define MAX_NODES 16
typedef struct Loader { char name[128]; Link *links[MAX_LINKS]; int numLinks; } Loader;
typedef struct Scene { Node *nodes[MAX_NODES]; int numNodes; int units; double up[3], front[3]; Loader *loader; } Scene;

struct RenderContext {
    int width, height;
    int count, capacity;
    float *xyz;
    unsigned char *rgba;
};

struct PickContext { int hasPoint; float point[3]; };

typedef unsigned char (*LoadCb)(Loader *, Scene *, const wchar16 *path);
#define MAX_LOADERS 8
static struct { char name[128]; char extension[32]; LoadCb load; } loaders[MAX_LOADERS];
static int numLoaders;

/* ---- the plug-in side ---- */

void LiNwcLoaderRegister(const char *name, const char *extension, LoadCb load)
{
    if (numLoaders == MAX_LOADERS) return;
    strncpy(loaders[numLoaders].name, name, 127);
    strncpy(loaders[numLoaders].extension, extension, 31);
    loaders[numLoaders++].load = load;
}

Loader *LiNwcLoaderGetInstance(const char *name)
{
    for (int i = 0; i < numLoaders; i++)
        if (strcmp(loaders[i].name, name) == 0) {
            Loader *l = calloc(1, sizeof *l);
            strncpy(l->name, name, 127);
            return l;
        }
    return NULL;
}

void LiNwcLoaderAddLink(Loader *loader, Link *link) { if (loader->numLinks < MAX_LINKS) loader->links[loader->numLinks++] = link; }
int LiNwcLoaderResolveXRef(Loader *loader, const wchar16 *file, const wchar16 *xref, unsigned char interactive, wchar16 *resolved)
{
    (void)loader; (void)file; (void)xref; (void)interactive; (void)resolved;
    return 1; /* not found: there are no external references */
}

Link *LiNwcExternalLinkCreate(void) { return calloc(1, sizeof(Link)); }
void LiNwcExternalLinkDestroy(Link *l) { free(l); }
void LiNwcExternalLinkSetName(Link *l, const char *name) { strncpy(l->name, name, 127); }
void LiNwcExternalLinkSetUserData(Link *l, void *data) { l->userData = data; }
void *LiNwcExternalLinkGetUserData(Link *l) { return l->userData; }
void LiNwcExternalLinkSetCallbacks(Link *l, GeometryCb geometry, GeometryCb second, RenderCb render, PickCb pick)
{
    l->geometry = geometry; l->geometrySecond = second; l->render = render; l->pick = pick;
}

ExternalGeometry *LiNwcExternalGeometryCreate(void) { return calloc(1, sizeof(ExternalGeometry)); }
void LiNwcExternalGeometryDestroy(ExternalGeometry *g) { free(g); }
void LiNwcExternalGeometrySetUri(ExternalGeometry *g, const wchar16 *uri)
{
    int i = 0;
    for (; uri[i] && i < 1023; i++) g->uri[i] = uri[i];
    g->uri[i] = 0;
}
wchar16 *LiNwcExternalGeometryGetUri(ExternalGeometry *g) { return g->uri; }
void LiNwcExternalGeometrySetFileLoader(ExternalGeometry *g, const char *s) { strncpy(g->fileLoader, s, 127); }
const char *LiNwcExternalGeometryGetFileLoader(ExternalGeometry *g) { return g->fileLoader; }
void LiNwcExternalGeometrySetLinkName(ExternalGeometry *g, const char *s) { strncpy(g->linkName, s, 127); }
void LiNwcExternalGeometrySetUserData(ExternalGeometry *g, void *d) { g->userData = d; }
void *LiNwcExternalGeometryGetUserData(ExternalGeometry *g) { return g->userData; }
void LiNwcExternalGeometrySetVertexProperties(ExternalGeometry *g, unsigned v) { g->vertexProperties = v; }
void LiNwcExternalGeometrySetNumPrimitives(ExternalGeometry *g, unsigned n) { g->numPrimitives = n; }
void LiNwcExternalGeometrySetPrimitiveTypes(ExternalGeometry *g, unsigned t) { g->primitiveTypes = t; }
void LiNwcExternalGeometrySetBoundingBox(ExternalGeometry *g, const double *min, const double *max)
{
    memcpy(g->min, min, sizeof g->min);
    memcpy(g->max, max, sizeof g->max);
}

Node *LiNwcGeometryCreate(void) { return calloc(1, sizeof(Node)); }
void LiNwcNodeDestroy(Node *n)
{
    if (!n) return;
    for (int i = 0; i < n->numGeometries; i++) free(n->geometries[i]);
    free(n);
}
void LiNwcNodeSetClassName(Node *n, const wchar16 *userName, const char *internalName)
{
    int i = 0;
    for (; userName[i] && i < 127; i++) n->userName[i] = userName[i];
    n->userName[i] = 0;
    strncpy(n->internalName, internalName, 127);
}
Stream *LiNwcGeometryOpenStream(Node *g) { Stream *s = calloc(1, sizeof *s); s->node = g; return s; }
void LiNwcGeometryCloseStream(Node *g, Stream *s) { (void)g; free(s); }
void LiNwcGeometryStreamMultTransformTranslation(Stream *s, double x, double y, double z)
{
    s->translation[0] += x; s->translation[1] += y; s->translation[2] += z;
}
/* The stream keeps its own copy of the external geometry, placed by the stream's translation. */
void LiNwcGeometryStreamExternalGeometry(Stream *s, ExternalGeometry *g)
{
    if (s->node->numGeometries == 16) return;
    ExternalGeometry *copy = malloc(sizeof *copy);
    *copy = *g;
    memcpy(copy->translation, s->translation, sizeof copy->translation);
    s->node->geometries[s->node->numGeometries++] = copy;
}

void LiNwcSceneAddNode(Scene *s, Node *n) { if (s->numNodes < MAX_NODES) s->nodes[s->numNodes++] = n; }
void LiNwcSceneSetLinearUnits(Scene *s, int units) { s->units = units; }
void LiNwcSceneSetWorldUpVector(Scene *s, double x, double y, double z) { s->up[0] = x; s->up[1] = y; s->up[2] = z; }
void LiNwcSceneSetWorldFrontVector(Scene *s, double x, double y, double z) { s->front[0] = x; s->front[1] = y; s->front[2] = z; }

int LiNwcRenderContextGetWindowWidth(RenderContext *c) { return c->width; }
int LiNwcRenderContextGetWindowHeight(RenderContext *c) { return c->height; }
void LiNwcRenderContextDrawPoints(RenderContext *c, int n, const float *xyz, const unsigned char *rgba)
{
    if (c->count + n > c->capacity) {
        c->capacity = (c->count + n) * 2;
        c->xyz = realloc(c->xyz, sizeof(float) * 3 * c->capacity);
        c->rgba = realloc(c->rgba, 4 * c->capacity);
    }
    memcpy(c->xyz + 3 * c->count, xyz, sizeof(float) * 3 * n);
    memcpy(c->rgba + 4 * c->count, rgba, 4 * n);
    c->count += n;
}
/* Images are not shown by this host. */
void LiNwcRenderContextDrawImage(RenderContext *c, int x, int y, int w, int h, const unsigned char *rgba, const float *depth)
{
    (void)c; (void)x; (void)y; (void)w; (void)h; (void)rgba; (void)depth;
}

unsigned char LiNwcPickContextPoint(PickContext *c, float x, float y, float z)
{
    c->hasPoint = 1;
    c->point[0] = x; c->point[1] = y; c->point[2] = z;
    return 1;
}

/* ---- the host side ---- */

static int ends_with(const wchar16 *path, const char *ext)
{
    size_t n = 0, e = strlen(ext);
    while (path[n]) n++;
    if (n < e) return 0;
    for (size_t i = 0; i < e; i++) {
        wchar16 c = path[n - e + i];
        if (c >= 'A' && c <= 'Z') c += 32;
        char x = ext[i];
        if (x >= 'A' && x <= 'Z') x += 32;
        if (c != (wchar16)x) return 0;
    }
    return 1;
}

/* Runs the loader registered for the file's extension; the scene, or NULL when there is none or
 * it fails. The links named by the streamed geometries are told of their geometry. */
Scene *nwc_host_load(const wchar16 *path)
{
    for (int i = 0; i < numLoaders; i++) {
        if (!ends_with(path, loaders[i].extension)) continue;
        Scene *scene = calloc(1, sizeof *scene);
        scene->loader = LiNwcLoaderGetInstance(loaders[i].name);
        if (!loaders[i].load(scene->loader, scene, path)) {
            free(scene->loader);
            free(scene);
            return NULL;
        }
        for (int n = 0; n < scene->numNodes; n++)
            for (int g = 0; g < scene->nodes[n]->numGeometries; g++) {
                ExternalGeometry *geom = scene->nodes[n]->geometries[g];
                for (int l = 0; l < scene->loader->numLinks; l++)
                    if (strcmp(scene->loader->links[l]->name, geom->linkName) == 0) geom->link = scene->loader->links[l];
                if (geom->link && geom->link->geometry) geom->link->geometry(geom->link, geom);
            }
        return scene;
    }
    return NULL;
}

/* Runs every render callback of the scene for a window of the given size; the points drawn,
 * placed by their geometry's translation, in buffers valid until the next render. */
int nwc_host_render(Scene *scene, int width, int height, float **xyz, unsigned char **rgba)
{
    static RenderContext c;
    c.width = width; c.height = height; c.count = 0;
    for (int n = 0; n < scene->numNodes; n++)
        for (int g = 0; g < scene->nodes[n]->numGeometries; g++) {
            ExternalGeometry *geom = scene->nodes[n]->geometries[g];
            int first = c.count;
            if (geom->link && geom->link->render) geom->link->render(geom->link, geom, &c);
            for (int i = first; i < c.count; i++)
                for (int k = 0; k < 3; k++) c.xyz[3 * i + k] += (float)geom->translation[k];
        }
    *xyz = c.xyz;
    *rgba = c.rgba;
    return c.count;
}

/* The box of the scene's external geometries, placed by their translation; 0 when there is none. */
int nwc_host_bounds(Scene *scene, double *min, double *max)
{
    int any = 0;
    for (int n = 0; n < scene->numNodes; n++)
        for (int g = 0; g < scene->nodes[n]->numGeometries; g++) {
            ExternalGeometry *geom = scene->nodes[n]->geometries[g];
            for (int k = 0; k < 3; k++) {
                double lo = geom->min[k] + geom->translation[k], hi = geom->max[k] + geom->translation[k];
                if (!any || lo < min[k]) min[k] = lo;
                if (!any || hi > max[k]) max[k] = hi;
            }
            any = 1;
        }
    return any;
}

/* Runs the pick callbacks; 1 and the point when one of them gave a point. */
int nwc_host_pick(Scene *scene, double *point)
{
    PickContext c = {0};
    for (int n = 0; n < scene->numNodes; n++)
        for (int g = 0; g < scene->nodes[n]->numGeometries; g++) {
            ExternalGeometry *geom = scene->nodes[n]->geometries[g];
            if (geom->link && geom->link->pick) geom->link->pick(geom->link, geom, &c);
            if (c.hasPoint) {
                for (int k = 0; k < 3; k++) point[k] = c.point[k] + geom->translation[k];
                return 1;
            }
        }
    return 0;
}

/* The model is closed: the links are told their geometry is gone, then everything is freed. */
void nwc_host_unload(Scene *scene)
{
    for (int n = 0; n < scene->numNodes; n++) {
        for (int g = 0; g < scene->nodes[n]->numGeometries; g++) {
            ExternalGeometry *geom = scene->nodes[n]->geometries[g];
            if (geom->link && geom->link->geometrySecond) geom->link->geometrySecond(geom->link, geom);
        }
        LiNwcNodeDestroy(scene->nodes[n]);
    }
    for (int l = 0; l < scene->loader->numLinks; l++) {
        free(scene->loader->links[l]->userData);
        LiNwcExternalLinkDestroy(scene->loader->links[l]);
    }
    free(scene->loader);
    free(scene);
}
