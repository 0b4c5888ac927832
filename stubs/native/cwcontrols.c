/* Stand-in for the point-cloud engine CwControls.2022.dll: only the entry points the project
 * calls, doing the work on real points.
 * - A document holds points read from a plain point file ("x y z [r g b]" a line, "# scanner x y z"
 *   for scanner positions); the demo import reads demo_scan.pts beside this library.
 * - Projects are saved in this stand-in's own text format (point source, clipping, display state).
 * - The view sent by UpdateView drives picking, fences and the drawn batches; batches skip clipped
 *   points and honour density and colour mode.
 * - Dialog launchers print one line naming the dialog; strings by resource id name the id; the file
 *   dialog answers with the path in CW_SELECT_FILE, else cancel. CW_DIALOG_BUTTON names the button
 *   the user presses in the dialog that opens, which fires that button's callback: "alignview N"
 *   (clipping manager, clip N), "alignscanner N" or "hidescan N" (scan world explorer, scanner N),
 *   "pickcentre" (point info).
 * - Every licence entry point refuses. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;
typedef struct { double x, y, z; } PNT3D;
typedef struct { double x, y; } PNT2D;
typedef struct { PNT3D minCorner, maxCorner; } CYBBOX;
typedef struct { int left, top, right, bottom; } CYRECT;
typedef struct { int hasPick; PNT3D point; } CYPICKPNT;
typedef struct {
    int view, hWnd, bkColor;
    PNT3D position, target, upVec;
    double angle, nearCP, farCP;
    CYRECT window;
    PNT2D ll, ur;
    int yup;
    unsigned perspective, clipNear, clipFar;
    int scalePolicy, panoImage, bmpFormat;
} CYUPDATEVIEW;
typedef struct { double dlist[16]; } DCB_Data;
typedef int (*DocumentCallback)(int cbType, DCB_Data *data);

enum { DCB_SCENE_CHANGE = 0, DCB_VARIABLE_CHG = 1, DCB_ALIGN_VIEW = 2, DCB_TOOL_PICK_CENTER = 4, DCB_VIEW_CHANGE = 6,
       DCB_CLIPPING_CHANGE = 7, DCB_ALIGN_TO_SCANNER = 8, DCB_HIDE_SCAN = 9, DCB_ADD_SCAN_FOV = 10, DCB_REMOVE_ALL_SCANS = 11, DCB_LIMIT_BOX_SHOW = 17,
       DCB_LIMIT_BOX_HIDE = 18, DCB_LIMIT_BOX_HIDE_ALL = 19, DCB_CONTENT_CHANGE = 32, DCB_CREATE_MULTILINE = 49 };
enum { CLIP_BOX, CLIP_FENCE, CLIP_SLICE, CLIP_SECTION };
#define MAX_CLIPS 32
#define MAX_SCANNERS 16
#define BATCH 4096

/* A camera as UpdateView sent it, enough to project a point to the window (y up). */
typedef struct {
    PNT3D pos, right, up, fwd;
    double focalPixels, orthoScale;
    int width, height, perspective;
} Camera;

typedef struct {
    int kind;
    PNT3D a, b, c, d;   /* box: corner and three axis points; slice/section: centre in a, normal in b */
    double thickness;
    int op;             /* fence: 0 hides inside, 1 hides outside */
    double rect[4];
    Camera cam;
} Clip;

static struct {
    int active, docId;
    char source[1024];
    int n;
    double *xyz;
    unsigned char *rgb;
    int nScanners;
    PNT3D scanners[MAX_SCANNERS];
    Clip clips[MAX_CLIPS];
    int nClips;
    int visible, pickable, density, intensity, silhouette, changed;
    double lengthScale;
    Camera cam;
    int hasCam;
    DocumentCallback cb;
    /* draw state */
    int drawPos;
    double batchXyz[3 * BATCH];
    uint32_t batchColors[BATCH];
    /* TruSpace and key plan */
    int truspaceOpen, truspaceVisible, truspaceSync, keyPlanOpen;
    double truspaceSyncParam;
    PNT3D lastPick;
} S = { .visible = 1, .pickable = 1, .density = 4, .lengthScale = 1.0 };

/* the clip that is the limit box, and the slice that moves forward and back */
static int limitBox = -1, activeSlice = -1;

static void utf16_to_utf8(const wchar16 *w, char *out, size_t max)
{
    size_t o = 0;
    for (; w && *w && o + 4 < max; w++) {
        unsigned c = *w;
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

static void utf8_to_utf16(const char *s, wchar16 *out, int max)
{
    int o = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && o + 1 < max) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p++; }
        out[o++] = (wchar16)c;
    }
    out[o] = 0;
}

static PNT3D sub(PNT3D a, PNT3D b) { PNT3D r = {a.x - b.x, a.y - b.y, a.z - b.z}; return r; }
static double dot(PNT3D a, PNT3D b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static PNT3D cross(PNT3D a, PNT3D b) { PNT3D r = {a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x}; return r; }
static PNT3D unit(PNT3D a) { double l = sqrt(dot(a, a)); if (l > 0) { a.x /= l; a.y /= l; a.z /= l; } return a; }
static PNT3D pt(int i) { PNT3D p = {S.xyz[3 * i], S.xyz[3 * i + 1], S.xyz[3 * i + 2]}; return p; }

static int fire(int type, DCB_Data *d)
{
    DCB_Data empty;
    if (!S.cb) return -1;
    if (!d) { memset(&empty, 0, sizeof empty); d = &empty; }
    return S.cb(type, d);
}

/* Fires the callback with the first n values of its list set, the rest zero. */
static int fire_values(int type, const double *v, int n)
{
    DCB_Data d;
    memset(&d, 0, sizeof d);
    memcpy(d.dlist, v, sizeof(double) * n);
    return fire(type, &d);
}

/* Asks the host for the pick tool (3), whose next pick makes a line. */
static void fire_create_multiline(void)
{
    DCB_Data d;
    int tool = 3;
    memset(&d, 0, sizeof d);
    memcpy(&d.dlist[0], &tool, sizeof tool);
    fire(DCB_CREATE_MULTILINE, &d);
}

/* Window position (y up) and depth of p; 0 when it lies behind the eye. */
static int project(const Camera *c, PNT3D p, double *sx, double *sy, double *depth)
{
    PNT3D d = sub(p, c->pos);
    double x = dot(d, c->right), y = dot(d, c->up), z = dot(d, c->fwd);
    *depth = z;
    if (c->perspective) {
        if (z <= 1e-9) return 0;
        *sx = c->width / 2.0 + x / z * c->focalPixels;
        *sy = c->height / 2.0 + y / z * c->focalPixels;
    } else {
        *sx = c->width / 2.0 + x * c->orthoScale;
        *sy = c->height / 2.0 + y * c->orthoScale;
    }
    return 1;
}

static int inside_box(const Clip *c, PNT3D p)
{
    PNT3D axes[3] = {sub(c->b, c->a), sub(c->c, c->a), sub(c->d, c->a)};
    PNT3D d = sub(p, c->a);
    for (int k = 0; k < 3; k++) {
        double l2 = dot(axes[k], axes[k]);
        double t = l2 > 0 ? dot(d, axes[k]) / l2 : 0;
        if (t < 0 || t > 1) return 0;
    }
    return 1;
}

/* Whether point i survives every clip. */
static int kept(int i)
{
    PNT3D p = pt(i);
    for (int k = 0; k < S.nClips; k++) {
        const Clip *c = &S.clips[k];
        double sx, sy, depth;
        switch (c->kind) {
        case CLIP_BOX:
            if (!inside_box(c, p)) return 0;
            break;
        case CLIP_SLICE:
            if (fabs(dot(sub(p, c->a), c->b)) > c->thickness / 2) return 0;
            break;
        case CLIP_SECTION:
            if (dot(sub(p, c->a), c->b) > 0) return 0;
            break;
        case CLIP_FENCE: {
            int in = project(&c->cam, p, &sx, &sy, &depth) &&
                     sx >= fmin(c->rect[0], c->rect[2]) && sx <= fmax(c->rect[0], c->rect[2]) &&
                     sy >= fmin(c->rect[1], c->rect[3]) && sy <= fmax(c->rect[1], c->rect[3]);
            if (c->op == 0 ? in : !in) return 0;
            break;
        }
        }
    }
    return 1;
}

static void changed_clipping(void)
{
    S.changed = 1;
    fire(DCB_CLIPPING_CHANGE, NULL);
}

static int add_clip(Clip c)
{
    if (!S.active || S.nClips >= MAX_CLIPS) return -1;
    S.clips[S.nClips++] = c;
    changed_clipping();
    return 0;
}

static void free_points(void)
{
    free(S.xyz); free(S.rgb);
    S.xyz = NULL; S.rgb = NULL; S.n = 0; S.nScanners = 0; S.nClips = 0;
    limitBox = activeSlice = -1;
}

static int read_points(const char *path)
{
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    free_points();
    int cap = 1024;
    S.xyz = malloc(sizeof(double) * 3 * cap);
    S.rgb = malloc(3 * cap);
    char line[512];
    while (fgets(line, sizeof line, f)) {
        double x, y, z;
        int r = -1, g = -1, b = -1;
        if (line[0] == '#') {
            if (sscanf(line, "# scanner %lf %lf %lf", &x, &y, &z) == 3 && S.nScanners < MAX_SCANNERS) {
                PNT3D s = {x, y, z};
                S.scanners[S.nScanners++] = s;
            }
            continue;
        }
        int got = sscanf(line, "%lf %lf %lf %d %d %d", &x, &y, &z, &r, &g, &b);
        if (got < 3) continue;
        if (S.n == cap) {
            cap *= 2;
            S.xyz = realloc(S.xyz, sizeof(double) * 3 * cap);
            S.rgb = realloc(S.rgb, 3 * cap);
        }
        S.xyz[3 * S.n] = x; S.xyz[3 * S.n + 1] = y; S.xyz[3 * S.n + 2] = z;
        if (got < 6) r = g = b = 160;
        S.rgb[3 * S.n] = r; S.rgb[3 * S.n + 1] = g; S.rgb[3 * S.n + 2] = b;
        S.n++;
    }
    fclose(f);
    snprintf(S.source, sizeof S.source, "%s", path);
    printf("[engine] loaded %d points, %d scanners from %s\n", S.n, S.nScanners, path);
    fflush(stdout);
    return 0;
}

static void range(int visibleOnly, CYBBOX *box)
{
    int any = 0;
    for (int i = 0; i < S.n; i++) {
        if (visibleOnly && !kept(i)) continue;
        PNT3D p = pt(i);
        if (!any) { box->minCorner = box->maxCorner = p; any = 1; continue; }
        box->minCorner.x = fmin(box->minCorner.x, p.x); box->maxCorner.x = fmax(box->maxCorner.x, p.x);
        box->minCorner.y = fmin(box->minCorner.y, p.y); box->maxCorner.y = fmax(box->maxCorner.y, p.y);
        box->minCorner.z = fmin(box->minCorner.z, p.z); box->maxCorner.z = fmax(box->maxCorner.z, p.z);
    }
    if (!any) memset(box, 0, sizeof *box);
}

/* ---- document and project ---- */

int CwApi_CreateDocument(int docID)
{
    if (S.active) return -1;
    S.active = 1; S.docId = docID; S.changed = 0; S.source[0] = 0;
    S.visible = S.pickable = 1; S.density = 4; S.intensity = 0; S.silhouette = 0;
    return 0;
}

int CwApi_CloseDocument(int docID)
{
    (void)docID;
    if (!S.active) return 0;
    fire(DCB_REMOVE_ALL_SCANS, NULL);
    free_points();
    S.active = 0; S.changed = 0; S.truspaceOpen = S.truspaceVisible = S.keyPlanOpen = 0;
    return 0;
}

int CwApi_ViewIsActive(void) { return S.active ? 1 : 0; }
int CwApi_ContentChanged(void) { return S.active && S.changed; }
double CwApi_GetLengthScale(void) { return S.lengthScale; }

static const char *demo_path(void)
{
    static char path[1024];
    Dl_info info;
    if (dladdr((void *)demo_path, &info) && info.dli_fname) {
        snprintf(path, sizeof path, "%s", info.dli_fname);
        char *slash = strrchr(path, '/');
        if (slash) slash[1] = 0; else path[0] = 0;
        strncat(path, "demo_scan.pts", sizeof path - strlen(path) - 1);
    }
    return path;
}

int CwApi_ImportDemoFile(void)
{
    if (!S.active) return -1;
    if (read_points(demo_path()) != 0) return -1;
    S.changed = 1;
    return 0;
}

/* A point file named by the connection; only reached behind the licence. */
int CwApi_ImportModelSpaceView(const wchar16 *connectionName, double *pScale, void *pTxf)
{
    char path[1024];
    (void)pTxf;
    utf16_to_utf8(connectionName, path, sizeof path);
    if (!S.active || read_points(path) != 0) return -1;
    if (pScale && *pScale > 0) S.lengthScale = *pScale;
    S.changed = 1;
    return 0;
}

static void write_camera(FILE *f, const Camera *c)
{
    fprintf(f, " %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %d %d %d",
            c->pos.x, c->pos.y, c->pos.z, c->right.x, c->right.y, c->right.z, c->up.x, c->up.y, c->up.z,
            c->fwd.x, c->fwd.y, c->fwd.z, c->focalPixels, c->orthoScale, c->width, c->height, c->perspective);
}

static int read_camera(const char *s, Camera *c)
{
    return sscanf(s, "%lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %d %d %d",
                  &c->pos.x, &c->pos.y, &c->pos.z, &c->right.x, &c->right.y, &c->right.z, &c->up.x, &c->up.y, &c->up.z,
                  &c->fwd.x, &c->fwd.y, &c->fwd.z, &c->focalPixels, &c->orthoScale, &c->width, &c->height, &c->perspective) == 17;
}

int CwApi_SaveProject(const wchar16 *filename)
{
    char path[1024];
    utf16_to_utf8(filename, path, sizeof path);
    if (!S.active) return -1;
    FILE *f = fopen(path, "w");
    if (!f) return -1;
    fprintf(f, "CWPROJECT 1\nsource %s\nvisible %d\npickable %d\ndensity %d\ncolormode %s\nsilhouette %d\nscale %.17g\n",
            S.source, S.visible, S.pickable, S.density, S.intensity ? "intensity" : "rgb", S.silhouette, S.lengthScale);
    for (int k = 0; k < S.nClips; k++) {
        const Clip *c = &S.clips[k];
        fprintf(f, "clip %d %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %d %.17g %.17g %.17g %.17g",
                c->kind, c->a.x, c->a.y, c->a.z, c->b.x, c->b.y, c->b.z, c->c.x, c->c.y, c->c.z, c->d.x, c->d.y, c->d.z,
                c->thickness, c->op, c->rect[0], c->rect[1], c->rect[2], c->rect[3]);
        write_camera(f, &c->cam);
        fprintf(f, "\n");
    }
    fclose(f);
    S.changed = 0;
    return 0;
}

int CwApi_LoadProject(const wchar16 *filename)
{
    char path[1024], line[2048];
    utf16_to_utf8(filename, path, sizeof path);
    if (!S.active) return -1;
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    if (!fgets(line, sizeof line, f) || strncmp(line, "CWPROJECT", 9) != 0) { fclose(f); return -1; }
    Clip clips[MAX_CLIPS];
    int nClips = 0, ok = 0;
    char mode[32];
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "source ", 7) == 0) ok = read_points(line + 7) == 0;
        else if (sscanf(line, "visible %d", &S.visible) == 1) continue;
        else if (sscanf(line, "pickable %d", &S.pickable) == 1) continue;
        else if (sscanf(line, "density %d", &S.density) == 1) continue;
        else if (sscanf(line, "colormode %31s", mode) == 1) S.intensity = strcmp(mode, "intensity") == 0;
        else if (sscanf(line, "silhouette %d", &S.silhouette) == 1) continue;
        else if (sscanf(line, "scale %lf", &S.lengthScale) == 1) continue;
        else if (strncmp(line, "clip ", 5) == 0 && nClips < MAX_CLIPS) {
            Clip c;
            int used = 0;
            memset(&c, 0, sizeof c);
            if (sscanf(line + 5, "%d %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %d %lf %lf %lf %lf%n",
                       &c.kind, &c.a.x, &c.a.y, &c.a.z, &c.b.x, &c.b.y, &c.b.z, &c.c.x, &c.c.y, &c.c.z, &c.d.x, &c.d.y, &c.d.z,
                       &c.thickness, &c.op, &c.rect[0], &c.rect[1], &c.rect[2], &c.rect[3], &used) == 19 &&
                read_camera(line + 5 + used, &c.cam))
                clips[nClips++] = c;
        }
    }
    fclose(f);
    if (!ok) return -1;
    memcpy(S.clips, clips, sizeof(Clip) * nClips);
    S.nClips = nClips;
    for (int k = 0; k < nClips; k++) {
        if (clips[k].kind == CLIP_BOX && limitBox < 0) limitBox = k;
        if (clips[k].kind == CLIP_SLICE) activeSlice = k;
    }
    S.changed = 0;
    return 0;
}

int CwApi_GetPointSources(int *nSource, wchar16 *buffer, int maxlen)
{
    *nSource = S.source[0] ? 1 : 0;
    utf8_to_utf16(S.source, buffer, maxlen);
    return 0;
}

/* 3: range of the visible points, 7: of the loaded points. */
int CwApi_GetVariable(int vtype, CYBBOX *box)
{
    if (!S.active || S.n == 0 || (vtype != 3 && vtype != 7)) return -1;
    range(vtype == 3, box);
    return 0;
}

static void scan_fov(int k, DCB_Data *d)
{
    /* polar range: horizontal angle, vertical angle, range; scanner frame with y up */
    double far = 0;
    for (int i = 0; i < S.n; i++) {
        PNT3D v = sub(pt(i), S.scanners[k]);
        far = fmax(far, sqrt(dot(v, v)));
    }
    double values[13] = {0, -M_PI / 4, 0, 2 * M_PI, M_PI / 2, far, S.scanners[k].x, S.scanners[k].y, S.scanners[k].z,
                         sin(M_PI / 4), 0, 0, cos(M_PI / 4)};
    memset(d, 0, sizeof *d);
    memcpy(d->dlist, values, sizeof values);
}

/* A newly set callback is told the loaded scene and its scanners' fields of view. */
int CwApi_SetDocumentCallback(DocumentCallback cb, void *arg)
{
    (void)arg;
    S.cb = cb;
    if (cb && S.active && S.n > 0) {
        fire(DCB_SCENE_CHANGE, NULL);
        for (int k = 0; k < S.nScanners; k++) {
            DCB_Data d;
            scan_fov(k, &d);
            fire(DCB_ADD_SCAN_FOV, &d);
        }
    }
    return 0;
}

int CwApi_InvalidateLoad(int view, void *null0) { (void)view; (void)null0; return S.active ? 0 : -1; }
int CwApi_InvalidateView(int view) { (void)view; return S.active ? 0 : -1; }

int CwApi_SetProfileDouble(int level, const wchar16 *section, const wchar16 *key, double value)
{
    char s[128], k[128];
    (void)level;
    utf16_to_utf8(section, s, sizeof s);
    utf16_to_utf8(key, k, sizeof k);
    if (strcmp(s, "NavisWorks") == 0 && strcmp(k, "Scale") == 0 && value > 0) S.lengthScale = value;
    fire(DCB_VARIABLE_CHG, NULL);
    return 0;
}

/* ---- view and drawing ---- */

int CwApi_UpdateView(int view, CYUPDATEVIEW *v, void *null0)
{
    (void)view; (void)null0;
    Camera *c = &S.cam;
    c->pos = v->position;
    c->fwd = unit(sub(v->target, v->position));
    c->right = unit(cross(c->fwd, v->upVec));
    c->up = cross(c->right, c->fwd);
    c->width = v->window.right - v->window.left;
    c->height = v->window.bottom - v->window.top;
    c->perspective = v->perspective != 0;
    c->focalPixels = c->width / 2.0 / tan(v->angle / 2);
    c->orthoScale = (v->ur.x - v->ll.x) > 0 ? c->width / (v->ur.x - v->ll.x) : 1;
    S.hasCam = 1;
    return 0;
}

/* Column-major OpenGL matrices: model-view then projection, as glGet returns them. */
int CwApi_UpdateViewUsingTransforms(int view, double *proj, double *modelView, int width, int height, int clip, int bkColor, int bmpMode)
{
    (void)view; (void)clip; (void)bkColor; (void)bmpMode;
    Camera *c = &S.cam;
    PNT3D r = {modelView[0], modelView[4], modelView[8]}, u = {modelView[1], modelView[5], modelView[9]},
          b = {modelView[2], modelView[6], modelView[10]};
    PNT3D t = {modelView[12], modelView[13], modelView[14]};
    c->right = r; c->up = u; c->fwd.x = -b.x; c->fwd.y = -b.y; c->fwd.z = -b.z;
    c->pos.x = -(r.x * t.x + u.x * t.y + b.x * t.z);
    c->pos.y = -(r.y * t.x + u.y * t.y + b.y * t.z);
    c->pos.z = -(r.z * t.x + u.z * t.y + b.z * t.z);
    c->width = width; c->height = height;
    c->perspective = proj[15] == 0;
    c->focalPixels = proj[5] * height / 2.0;
    c->orthoScale = proj[5] * height / 2.0;
    S.hasCam = 1;
    return 0;
}

int CwApi_SetDensityLevel(int view, int level)
{
    (void)view;
    if (level < 1 || level > 4) return -1;
    S.density = level;
    S.changed = 1;
    fire(DCB_CONTENT_CHANGE, NULL);
    return 0;
}

int CwApi_SetColorMode(const wchar16 *colorMode)
{
    char m[32];
    utf16_to_utf8(colorMode, m, sizeof m);
    if (strcmp(m, "rgb") != 0 && strcmp(m, "intensity") != 0) return -1;
    S.intensity = strcmp(m, "intensity") == 0;
    S.changed = 1;
    fire(DCB_CONTENT_CHANGE, NULL);
    return 0;
}

int CwApi_SupportSilhouette(void) { return 1; }
int CwApi_GetSilhouetteMode(void) { return S.silhouette; }
int CwApi_SetSilhouetteMode(int use) { S.silhouette = use != 0; S.changed = 1; fire(DCB_CONTENT_CHANGE, NULL); return 0; }
/* bit 1: colour, bit 2: intensity; no normals (bit 8) */
int CwApi_QueryPropertyTypes(void) { return 1 | 2; }

int CwApi_OnBeginDraw(int view, int cursorMode)
{
    (void)view; (void)cursorMode;
    if (!S.active || !S.visible) return -1;
    S.drawPos = 0;
    return 0;
}

static uint32_t colour(int i)
{
    unsigned char *c = &S.rgb[3 * i];
    if (S.intensity) {
        unsigned g = (c[0] * 30 + c[1] * 59 + c[2] * 11) / 100;
        return g | g << 8 | g << 16;
    }
    return c[0] | c[1] << 8 | c[2] << 16;
}

/* The next visible, unclipped points (every (5 - density)th point); none ends the draw. */
int CwApi_MoveNextBatch(int view, int *numPoint, void **points, void **colors)
{
    (void)view;
    int step = 5 - S.density, n = 0;
    while (S.drawPos < S.n && n < BATCH) {
        int i = S.drawPos++;
        if (i % step != 0 || !kept(i)) continue;
        memcpy(&S.batchXyz[3 * n], &S.xyz[3 * i], 3 * sizeof(double));
        S.batchColors[n++] = colour(i);
    }
    *numPoint = n;
    *points = S.batchXyz;
    *colors = S.batchColors;
    return 0;
}

/* ---- picking and selection ---- */

int CwApi_GetPickVisible(int *visible, int *pickable)
{
    *visible = S.visible;
    *pickable = S.pickable;
    return 0;
}

int CwApi_PutPickVisible(int visible, int pickable)
{
    S.visible = visible != 0;
    S.pickable = pickable != 0;
    S.changed = 1;
    fire(DCB_CONTENT_CHANGE, NULL);
    return 0;
}

/* The visible point nearest the pixel (y up) within the aperture, the nearest to the eye on a tie. */
int CwApi_PickPoint(int view, int px, int py, int aperture, CYPICKPNT *rec)
{
    (void)view;
    rec->hasPick = 0;
    if (!S.active || !S.hasCam) return -1;
    double best = 1e300, bestDepth = 1e300, r = aperture > 0 ? aperture : 5;
    for (int i = 0; i < S.n; i++) {
        double sx, sy, depth;
        if (!kept(i) || !project(&S.cam, pt(i), &sx, &sy, &depth)) continue;
        double d = hypot(sx - px, sy - py);
        if (d > r) continue;
        if (d < best - 0.5 || (d < best + 0.5 && depth < bestDepth)) {
            best = d; bestDepth = depth;
            rec->hasPick = 1;
            rec->point = pt(i);
        }
    }
    if (rec->hasPick) S.lastPick = rec->point;
    return 0;
}

int CwApi_SelectByLimitBox(PNT3D *corners, int visibleOnly, int cap, int *numPt, void **pts)
{
    Clip box;
    memset(&box, 0, sizeof box);
    box.a = corners[0]; box.b = corners[1]; box.c = corners[2]; box.d = corners[3];
    *numPt = 0;
    *pts = NULL;
    if (!S.active) return -1;
    PNT3D *out = malloc(sizeof(PNT3D) * (cap > 0 ? cap : 1));
    for (int i = 0; i < S.n && *numPt < cap; i++)
        if (inside_box(&box, pt(i)) && (!visibleOnly || kept(i)))
            out[(*numPt)++] = pt(i);
    if (*numPt == 0) { free(out); out = NULL; }
    *pts = out;
    return 0;
}

static PNT3D centre_near(PNT3D p, double radius)
{
    PNT3D sum = {0, 0, 0};
    int n = 0;
    for (int i = 0; i < S.n; i++) {
        PNT3D d = sub(pt(i), p);
        if (kept(i) && dot(d, d) <= radius * radius) { sum.x += pt(i).x; sum.y += pt(i).y; sum.z += pt(i).z; n++; }
    }
    if (n == 0) return p;
    sum.x /= n; sum.y /= n; sum.z /= n;
    return sum;
}

/* Pick-centre tool: a line from the picked point to the centre of the points around it. */
int CwApi_ToolGetLineDraw(int view, int nInput, PNT3D *input, PNT3D *lines, int *nPoint, int *nStride)
{
    (void)view;
    *nPoint = 0; *nStride = 2;
    if (nInput < 1 || !S.active) return -1;
    S.lastPick = input[0];
    lines[0] = input[0];
    lines[1] = centre_near(input[0], 0.5);
    *nPoint = 2;
    return 0;
}

int CwApi_ToolApply(int view)
{
    (void)view;
    if (!S.active) return -1;
    PNT3D c = centre_near(S.lastPick, 0.5);
    printf("[engine] line (%.3f, %.3f, %.3f) - (%.3f, %.3f, %.3f)\n", S.lastPick.x, S.lastPick.y, S.lastPick.z, c.x, c.y, c.z);
    fflush(stdout);
    double centre[3] = {c.x, c.y, c.z};
    fire_values(DCB_TOOL_PICK_CENTER, centre, 3);
    fire_create_multiline(); /* the pick tool made the line */
    return 0;
}

/* ---- clipping ---- */

static void limit_box_event(int type, const Clip *c)
{
    PNT3D far = {c->b.x + c->c.x + c->d.x - 2 * c->a.x, c->b.y + c->c.y + c->d.y - 2 * c->a.y, c->b.z + c->c.z + c->d.z - 2 * c->a.z};
    double v[10] = {c->a.x, c->a.y, c->a.z, far.x, far.y, far.z, 0, 0, 0, 1};
    fire_values(type, v, 10);
}

int CwApi_ClipLimitBox(PNT3D *corners)
{
    Clip c;
    memset(&c, 0, sizeof c);
    c.kind = CLIP_BOX;
    c.a = corners[0]; c.b = corners[1]; c.c = corners[2]; c.d = corners[3];
    if (!S.active) return -1;
    if (limitBox >= 0 && limitBox < S.nClips && S.clips[limitBox].kind == CLIP_BOX) {
        limit_box_event(DCB_LIMIT_BOX_HIDE, &S.clips[limitBox]);
        S.clips[limitBox] = c;
        changed_clipping();
    } else {
        if (add_clip(c) != 0) return -1;
        limitBox = S.nClips - 1;
    }
    limit_box_event(DCB_LIMIT_BOX_SHOW, &S.clips[limitBox]);
    return 0;
}

/* Grows (scale > 1) or shrinks the limit box about its centre. */
int CwApi_InflateLimitBox(double scale)
{
    if (!S.active || limitBox < 0 || limitBox >= S.nClips || S.clips[limitBox].kind != CLIP_BOX || scale <= 0) return -1;
    Clip *c = &S.clips[limitBox];
    limit_box_event(DCB_LIMIT_BOX_HIDE, c);
    PNT3D far = {c->b.x + c->c.x + c->d.x - 2 * c->a.x, c->b.y + c->c.y + c->d.y - 2 * c->a.y, c->b.z + c->c.z + c->d.z - 2 * c->a.z};
    PNT3D m = {(c->a.x + far.x) / 2, (c->a.y + far.y) / 2, (c->a.z + far.z) / 2};
    PNT3D *p[4] = {&c->a, &c->b, &c->c, &c->d};
    for (int k = 0; k < 4; k++) {
        p[k]->x = m.x + (p[k]->x - m.x) * scale;
        p[k]->y = m.y + (p[k]->y - m.y) * scale;
        p[k]->z = m.z + (p[k]->z - m.z) * scale;
    }
    changed_clipping();
    limit_box_event(DCB_LIMIT_BOX_SHOW, c);
    return 0;
}

/* A screen rectangle (two corners, window coordinates with y up); operation 0 hides the points
 * inside it, 1 those outside. */
int CwApi_ClipFence(int view, int operation, int fenceType, int npoint, int *ptlist)
{
    Clip c;
    (void)view; (void)fenceType;
    if (!S.hasCam || npoint < 2) return -1;
    memset(&c, 0, sizeof c);
    c.kind = CLIP_FENCE;
    c.op = operation;
    for (int k = 0; k < 4; k++) c.rect[k] = ptlist[k];
    c.cam = S.cam;
    return add_clip(c);
}

/* Keeps the slab of the given thickness centred on the plane. */
int CwApi_ClipSlice(PNT3D *center, PNT3D *normal, double thickness)
{
    Clip c;
    memset(&c, 0, sizeof c);
    c.kind = CLIP_SLICE; c.a = *center; c.b = unit(*normal); c.thickness = thickness;
    if (add_clip(c) != 0) return -1;
    activeSlice = S.nClips - 1;
    return 0;
}

int CwApi_ClipSliceForward(int forward)
{
    if (activeSlice < 0 || activeSlice >= S.nClips || S.clips[activeSlice].kind != CLIP_SLICE) return -1;
    Clip *c = &S.clips[activeSlice];
    double s = forward ? c->thickness : -c->thickness;
    c->a.x += c->b.x * s; c->a.y += c->b.y * s; c->a.z += c->b.z * s;
    changed_clipping();
    return 0;
}

/* Hides the half space the normal points into. */
int CwApi_ClipSection(PNT3D *center, PNT3D *normal)
{
    Clip c;
    memset(&c, 0, sizeof c);
    c.kind = CLIP_SECTION; c.a = *center; c.b = unit(*normal);
    return add_clip(c);
}

int CwApi_ClearClipping(int flags)
{
    (void)flags;
    if (!S.active) return -1;
    S.nClips = 0;
    limitBox = activeSlice = -1;
    fire(DCB_LIMIT_BOX_HIDE_ALL, NULL);
    changed_clipping();
    return 0;
}

/* ---- TruSpace and key plan ---- */

/* Opens the panorama at the scanner nearest the point, looking at it. */
int CwApi_TruSpaceOpen(PNT3D *point)
{
    if (!S.active || S.nScanners == 0) return -1;
    int best = 0;
    for (int k = 1; k < S.nScanners; k++)
        if (dot(sub(S.scanners[k], *point), sub(S.scanners[k], *point)) < dot(sub(S.scanners[best], *point), sub(S.scanners[best], *point)))
            best = k;
    S.truspaceOpen = S.truspaceVisible = 1;
    printf("[engine] TruSpace open at scanner %d\n", best);
    fflush(stdout);
    double v[10] = {S.scanners[best].x, S.scanners[best].y, S.scanners[best].z, point->x, point->y, point->z, 0, 0, 1, 1.0};
    fire_values(DCB_VIEW_CHANGE, v, 10);
    return 0;
}

int CwApi_TruSpaceClose(void) { S.truspaceOpen = S.truspaceVisible = 0; return 0; }
int CwApi_TruSpaceGetVisible(int *isOpen, int *isVisible) { *isOpen = S.truspaceOpen; *isVisible = S.truspaceVisible; return 0; }
int CwApi_TruSpaceSetVisible(int visible) { if (!S.truspaceOpen) return -1; S.truspaceVisible = visible != 0; return 0; }
int CwApi_TruSpaceGetSyncState(int syncWhat, int *state, double *param) { (void)syncWhat; *state = S.truspaceSync; *param = S.truspaceSyncParam; return 0; }
int CwApi_TruSpaceSetSyncState(int syncWhat, int state, double param) { (void)syncWhat; S.truspaceSync = state; S.truspaceSyncParam = param; return 0; }
int CwApi_KeyPlanOpen(void) { if (!S.active) return -1; S.keyPlanOpen = 1; printf("[engine] key plan open\n"); fflush(stdout); return 0; }
int CwApi_KeyPlanClose(void) { S.keyPlanOpen = 0; printf("[engine] key plan closed\n"); fflush(stdout); return 0; }

/* ---- dialogs and console ---- */

#define DIALOG(name, fmt, ...) { printf("[dialog] " name fmt "\n", __VA_ARGS__); fflush(stdout); return 0; }
int CwApi_LaunchAboutDialogEx(int vendor, int showLic) DIALOG("About", " vendor=%d showLicense=%d", vendor, showLic)
int CwApi_LaunchColorMapDialogEx(int lite) DIALOG("ColorMap", " lite=%d", lite)
int CwApi_LaunchDbConfigDialog(void) DIALOG("DatabaseConfig", "%s", "")
int CwApi_LaunchManageConnections(int type) DIALOG("ManageConnections", " type=%d", type)
int CwApi_LaunchPointSourceManagerDialog(void) DIALOG("PointSourceManager", " source=%s", S.source)
int CwApi_LaunchPreferencesDialogEx(int mask, int pane) DIALOG("Preferences", " mask=%d pane=%d", mask, pane)
int CwApi_LaunchSmartView(void) DIALOG("SmartView", "%s", "")
int CwApi_LaunchTruSpaceSyncDialog(void) DIALOG("TruSpaceSync", " sync=%d", S.truspaceSync)

/* Whether CW_DIALOG_BUTTON names this button, with the index after it (below count). */
static int pressed(const char *button, int count, int *index)
{
    const char *s = getenv("CW_DIALOG_BUTTON");
    size_t n = strlen(button);
    if (!s || strncmp(s, button, n) != 0 || (s[n] && s[n] != ' ')) return 0;
    *index = s[n] ? atoi(s + n + 1) : 0;
    if (count >= 0 && (*index < 0 || *index >= count)) return 0;
    printf("[dialog] pressed %s\n", s);
    fflush(stdout);
    return 1;
}

/* Pick centre asks the host for the pick tool. */
int CwApi_LaunchPointInfoDialog(CYPICKPNT *p)
{
    int k;
    printf("[dialog] PointInfo hasPick=%d point=(%.3f, %.3f, %.3f)\n", p ? p->hasPick : 0, p ? p->point.x : 0, p ? p->point.y : 0, p ? p->point.z : 0);
    fflush(stdout);
    if (pressed("pickcentre", -1, &k)) fire_create_multiline();
    return 0;
}

/* Align view looks along the clip's normal, with an up direction across it. */
int CwApi_LaunchClippingDialogEx(int alignView, int editClip)
{
    int k;
    printf("[dialog] ClippingManager alignView=%d editClip=%d clips=%d\n", alignView, editClip, S.nClips);
    fflush(stdout);
    if (alignView && pressed("alignview", S.nClips, &k)) {
        const Clip *c = &S.clips[k];
        PNT3D n = c->kind == CLIP_FENCE ? c->cam.fwd : c->kind == CLIP_BOX ? unit(sub(c->d, c->a)) : c->b;
        double v[6] = {n.x, n.y, n.z, 0, fabs(n.z) < 0.9 ? 0 : 1, fabs(n.z) < 0.9 ? 1 : 0};
        fire_values(DCB_ALIGN_VIEW, v, 6);
    }
    return 0;
}

/* Align to scanner sends the scanner's position, rotation and far distance; hide sends the same
 * data as its field of view. */
int CwApi_LaunchScanWorldExplorerDialog(int alignScanner)
{
    int k;
    DCB_Data d;
    printf("[dialog] ScanWorldExplorer alignScanner=%d scanners=%d\n", alignScanner, S.nScanners);
    fflush(stdout);
    if (pressed("hidescan", S.nScanners, &k)) {
        scan_fov(k, &d);
        fire(DCB_HIDE_SCAN, &d);
    } else if (alignScanner && pressed("alignscanner", S.nScanners, &k)) {
        scan_fov(k, &d);
        double v[8] = {d.dlist[6], d.dlist[7], d.dlist[8], d.dlist[9], d.dlist[10], d.dlist[11], d.dlist[12], d.dlist[5]};
        fire_values(DCB_ALIGN_TO_SCANNER, v, 8);
    }
    return 0;
}

int CwApi_DefectReportV(const wchar16 *extrainfo, void *ap)
{
    char info[256];
    (void)ap;
    utf16_to_utf8(extrainfo, info, sizeof info);
    DIALOG("DefectReport", " %s", info)
}

int CwApi_GetServerAndPort(int iType, wchar16 *server, int maxlen, int *port, int *version)
{
    (void)iType;
    utf8_to_utf16("localhost", server, maxlen);
    *port = 0;
    *version = 0;
    return 0;
}

int CwPrintf(const wchar16 *format)
{
    char s[2048];
    utf16_to_utf8(format, s, sizeof s);
    printf("%s", s);
    fflush(stdout);
    return 0;
}

int CwRscPrintf(int rscID) { printf("[rsc %d]", rscID); fflush(stdout); return 0; }
int CwRscPrintfV(int rscID, void *ap) { (void)ap; return CwRscPrintf(rscID); }

const wchar16 *CwUtil_RscGetString(int id)
{
    static wchar16 text[64];
    char s[64];
    snprintf(s, sizeof s, "[rsc %d]", id);
    utf8_to_utf16(s, text, 64);
    return text;
}

/* The path in CW_SELECT_FILE, else cancel (1). */
int CwUtil_SelectFile(const wchar16 *title, const wchar16 *filter, const wchar16 *ext, wchar16 *path, int forSave, int mustExist)
{
    char t[256];
    (void)filter; (void)ext; (void)mustExist;
    utf16_to_utf8(title, t, sizeof t);
    const char *chosen = getenv("CW_SELECT_FILE");
    printf("[dialog] SelectFile \"%s\" forSave=%d -> %s\n", t, forSave, chosen && *chosen ? chosen : "cancelled");
    fflush(stdout);
    if (!chosen || !*chosen) return 1;
    utf8_to_utf16(chosen, path, 512);
    return 0;
}

void *CwUtil_AllocMem(int size) { return malloc(size > 0 ? size : 1); }
void CwUtil_FreeMem(void **p) { if (p) { free(*p); *p = NULL; } }

/* ---- licence: always refused ---- */

int CwApi_LoadLicense(void) { printf("[engine] licence refused\n"); fflush(stdout); return 1; }
int CwApi_IsLicensed(void) { return 0; }
int CwApi_UnloadLicense(void) { return 0; }
int CwApi_Uninitialize(void) { CwApi_CloseDocument(S.docId); return 0; }
