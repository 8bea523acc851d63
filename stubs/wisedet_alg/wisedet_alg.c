/* Stand-in for wisedet_alg.dll, the maker's detector, which can't be had here. Built as
 * libwisedet_alg.so beside the program; every entry point returns 0 on success.
 * A frame is the caller's BGR pixels, train_width x train_height. Each sample keeps its box and a
 * THUMB x THUMB BGR thumbnail of its pixels. Detection slides a window of each positive sample's
 * size over the frame and scores likeness as the normalised cross-correlation of the thumbnails; a
 * window passes when its likeness reaches 1 - sensitivity / 200 (a higher sensitivity finds more)
 * and no negative sample is at least as like it. Overlapping finds keep the likeliest.
 * Paths come as BSTR (UTF-16); backslashes are taken as separators, as on Windows. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

#define THUMB 16
#define TLEN (THUMB * THUMB * 3)
#define MAGIC "WDALGMDL"

typedef struct {
    int x, y, width, height, label, color1, color2;
    float conf;
} WISEDET_BOX_ALTER_T;

typedef struct {
    int x, y, width, height;
} Rect;

typedef struct {
    WISEDET_BOX_ALTER_T box;
    unsigned char thumb[TLEN];
} sample_t;

typedef struct {
    unsigned sensitivity;
    int train_width, train_height;
    int num_samples;
    sample_t *samples;
    WISEDET_BOX_ALTER_T *out; /* what getSamples and runDetector hand back, valid until the next call */
} wisedet_t;

/* The nine colours of the caller's palette, in its order, as RGB. */
static const unsigned char palette[9][3] = {
    {0, 0, 0}, {128, 128, 128}, {255, 255, 255}, {255, 0, 0}, {255, 165, 0},
    {255, 255, 0}, {0, 128, 0}, {0, 0, 255}, {128, 0, 128}};

uint64_t wisedet_alg_create(void **handle)
{
    *handle = calloc(1, sizeof(wisedet_t));
    return *handle ? 0 : 1;
}

uint64_t wisedet_alg_init(wisedet_t *alg)
{
    if (!alg) return 1;
    free(alg->samples);
    alg->samples = NULL;
    alg->sensitivity = 80;
    alg->num_samples = 0;
    return 0;
}

uint64_t wisedet_alg_destroy(wisedet_t *alg)
{
    if (alg) {
        free(alg->samples);
        free(alg->out);
    }
    free(alg);
    return 0;
}

uint64_t wisedet_alg_setSensitivity(wisedet_t *alg, unsigned threshold)
{
    if (!alg || threshold < 1 || threshold > 100) return 1;
    alg->sensitivity = threshold;
    return 0;
}

uint64_t wisedet_alg_istraied(wisedet_t *alg, int32_t *trained)
{
    if (!alg) return 1;
    *trained = 0;
    for (int i = 0; i < alg->num_samples; i++)
        if (alg->samples[i].box.label == 1) *trained = 1;
    return 0;
}

uint64_t wisedet_alg_setTrainingSize(wisedet_t *alg, int width, int height)
{
    if (!alg || width <= 0 || height <= 0) return 1;
    alg->train_width = width;
    alg->train_height = height;
    return 0;
}

/* Per-channel sums of the frame: ii[(y * (w + 1) + x) * 3 + c] sums the pixels above and left. */
static uint32_t *integral(const unsigned char *frame, int w, int h)
{
    uint32_t *ii = calloc((size_t)(w + 1) * (h + 1) * 3, sizeof(uint32_t));
    if (!ii) return NULL;
    for (int y = 0; y < h; y++) {
        uint32_t row[3] = {0, 0, 0};
        for (int x = 0; x < w; x++)
            for (int c = 0; c < 3; c++) {
                row[c] += frame[((size_t)y * w + x) * 3 + c];
                ii[((size_t)(y + 1) * (w + 1) + x + 1) * 3 + c] = ii[((size_t)y * (w + 1) + x + 1) * 3 + c] + row[c];
            }
    }
    return ii;
}

static void thumbnail(const uint32_t *ii, int w, int bx, int by, int bw, int bh, unsigned char *thumb)
{
    for (int j = 0; j < THUMB; j++) {
        int y0 = by + j * bh / THUMB, y1 = by + (j + 1) * bh / THUMB;
        if (y1 <= y0) y1 = y0 + 1;
        for (int i = 0; i < THUMB; i++) {
            int x0 = bx + i * bw / THUMB, x1 = bx + (i + 1) * bw / THUMB;
            if (x1 <= x0) x1 = x0 + 1;
            for (int c = 0; c < 3; c++) {
                uint32_t sum = ii[((size_t)y1 * (w + 1) + x1) * 3 + c] - ii[((size_t)y0 * (w + 1) + x1) * 3 + c]
                             - ii[((size_t)y1 * (w + 1) + x0) * 3 + c] + ii[((size_t)y0 * (w + 1) + x0) * 3 + c];
                thumb[(j * THUMB + i) * 3 + c] = (unsigned char)(sum / (uint32_t)((x1 - x0) * (y1 - y0)));
            }
        }
    }
}

/* Normalised cross-correlation of two thumbnails, below 0 taken as 0; a flat one is like nothing. */
static float likeness(const unsigned char *a, const unsigned char *b)
{
    double sa = 0, sb = 0, saa = 0, sbb = 0, sab = 0;
    for (int k = 0; k < TLEN; k++) {
        sa += a[k];
        sb += b[k];
        saa += a[k] * a[k];
        sbb += b[k] * b[k];
        sab += a[k] * b[k];
    }
    double va = saa - sa * sa / TLEN, vb = sbb - sb * sb / TLEN, cov = sab - sa * sb / TLEN;
    if (va < 1 || vb < 1 || cov <= 0) return 0;
    return (float)(cov / sqrt(va * vb));
}

/* color1 and color2: the palette colours nearest to most and next most thumbnail cells. */
static void main_colours(const unsigned char *thumb, WISEDET_BOX_ALTER_T *box)
{
    int count[9] = {0};
    for (int k = 0; k < THUMB * THUMB; k++) {
        int best = 0, bestd = 1 << 30;
        for (int p = 0; p < 9; p++) {
            int db = thumb[k * 3] - palette[p][2], dg = thumb[k * 3 + 1] - palette[p][1], dr = thumb[k * 3 + 2] - palette[p][0];
            int d = db * db + dg * dg + dr * dr;
            if (d < bestd) { bestd = d; best = p; }
        }
        count[best]++;
    }
    box->color1 = 0;
    for (int p = 1; p < 9; p++)
        if (count[p] > count[box->color1]) box->color1 = p;
    box->color2 = box->color1;
    for (int p = 0; p < 9; p++)
        if (p != box->color1 && count[p] > 0 && (box->color2 == box->color1 || count[p] > count[box->color2])) box->color2 = p;
}

static int inside(const wisedet_t *alg, const WISEDET_BOX_ALTER_T *b)
{
    return b->width > 0 && b->height > 0 && b->x >= 0 && b->y >= 0
        && b->x + b->width <= alg->train_width && b->y + b->height <= alg->train_height;
}

/* Adds each box as a sample (label 1 positive, -1 negative) with the frame's pixels under it. A
 * sample it already holds (same label, box and pixels) is not added twice. */
uint64_t wisedet_alg_setDetector_ptr(wisedet_t *alg, const unsigned char *frame, const WISEDET_BOX_ALTER_T *boxes, int n)
{
    if (!alg || !frame || !boxes || n < 0 || alg->train_width <= 0) return 1;
    for (int i = 0; i < n; i++)
        if (!inside(alg, &boxes[i]) || (boxes[i].label != 1 && boxes[i].label != -1)) return 1;
    uint32_t *ii = integral(frame, alg->train_width, alg->train_height);
    sample_t *grown = ii ? realloc(alg->samples, sizeof(sample_t) * (alg->num_samples + n + 1)) : NULL;
    if (!grown) {
        free(ii);
        return 1;
    }
    alg->samples = grown;
    for (int i = 0; i < n; i++) {
        sample_t *s = &alg->samples[alg->num_samples];
        s->box = boxes[i];
        s->box.conf = 1;
        thumbnail(ii, alg->train_width, s->box.x, s->box.y, s->box.width, s->box.height, s->thumb);
        main_colours(s->thumb, &s->box);
        int held = 0;
        for (int k = 0; k < alg->num_samples; k++)
            held |= !memcmp(&alg->samples[k].box, &s->box, sizeof(s->box)) && !memcmp(alg->samples[k].thumb, s->thumb, TLEN);
        if (!held) alg->num_samples++;
    }
    free(ii);
    return 0;
}

static uint64_t hand_out(wisedet_t *alg, const WISEDET_BOX_ALTER_T *boxes, int n, WISEDET_BOX_ALTER_T **rst, int *nrst)
{
    WISEDET_BOX_ALTER_T *out = malloc(sizeof(*out) * (n + 1));
    if (!out) return 1;
    memcpy(out, boxes, sizeof(*out) * n);
    free(alg->out);
    alg->out = out;
    *rst = out;
    *nrst = n;
    return 0;
}

uint64_t wisedet_alg_getSamples_ptr(wisedet_t *alg, WISEDET_BOX_ALTER_T **rst, int *nrst)
{
    if (!alg) return 1;
    WISEDET_BOX_ALTER_T *boxes = malloc(sizeof(*boxes) * (alg->num_samples + 1));
    if (!boxes) return 1;
    for (int i = 0; i < alg->num_samples; i++) boxes[i] = alg->samples[i].box;
    uint64_t ret = hand_out(alg, boxes, alg->num_samples, rst, nrst);
    free(boxes);
    return ret;
}

uint64_t wisedet_alg_removeSample(wisedet_t *alg, int64_t index)
{
    if (!alg || index < 0 || index >= alg->num_samples) return 1;
    memmove(&alg->samples[index], &alg->samples[index + 1], sizeof(sample_t) * (alg->num_samples - index - 1));
    alg->num_samples--;
    return 0;
}

uint64_t wisedet_alg_temp_getNumofSamples(wisedet_t *alg, int32_t *pos, int32_t *neg)
{
    if (!alg) return 1;
    *pos = *neg = 0;
    for (int i = 0; i < alg->num_samples; i++) {
        if (alg->samples[i].box.label == 1) (*pos)++;
        else (*neg)++;
    }
    return 0;
}

static float iou(int ax, int ay, int aw, int ah, int bx, int by, int bw, int bh)
{
    int w = (ax + aw < bx + bw ? ax + aw : bx + bw) - (ax > bx ? ax : bx);
    int h = (ay + ah < by + bh ? ay + ah : by + bh) - (ay > by ? ay : by);
    if (w <= 0 || h <= 0) return 0;
    return (float)w * h / ((float)aw * ah + (float)bw * bh - (float)w * h);
}

uint64_t wisedet_alg_temp_calIoU(wisedet_t *alg, Rect a, Rect b, float *result)
{
    if (!alg || a.width <= 0 || a.height <= 0 || b.width <= 0 || b.height <= 0) return 1;
    *result = iou(a.x, a.y, a.width, a.height, b.x, b.y, b.width, b.height);
    return 0;
}

static int by_conf(const void *a, const void *b)
{
    float d = ((const WISEDET_BOX_ALTER_T *)b)->conf - ((const WISEDET_BOX_ALTER_T *)a)->conf;
    return (d > 0) - (d < 0);
}

uint64_t wisedet_alg_runDetector_ptr(wisedet_t *alg, const unsigned char *frame, WISEDET_BOX_ALTER_T **rst, int *nrst)
{
    if (!alg || !frame || alg->train_width <= 0) return 1;
    int w = alg->train_width, h = alg->train_height, n = 0, cap = 64;
    float threshold = 1.0f - alg->sensitivity / 200.0f;
    uint32_t *ii = integral(frame, w, h);
    WISEDET_BOX_ALTER_T *found = malloc(sizeof(*found) * cap);
    unsigned char thumb[TLEN];
    if (!ii || !found) {
        free(ii);
        free(found);
        return 1;
    }
    for (int s = 0; s < alg->num_samples; s++) {
        const WISEDET_BOX_ALTER_T *p = &alg->samples[s].box;
        if (p->label != 1 || p->width > w || p->height > h) continue;
        int step = (p->width < p->height ? p->width : p->height) / 16;
        if (step < 2) step = 2;
        for (int y = 0; y + p->height <= h; y += step)
            for (int x = 0; x + p->width <= w; x += step) {
                thumbnail(ii, w, x, y, p->width, p->height, thumb);
                float like = likeness(thumb, alg->samples[s].thumb);
                if (like < threshold) continue;
                int negative = 0;
                for (int k = 0; k < alg->num_samples && !negative; k++)
                    negative = alg->samples[k].box.label == -1 && likeness(thumb, alg->samples[k].thumb) >= like;
                if (negative) continue;
                if (n == cap) {
                    WISEDET_BOX_ALTER_T *grown = realloc(found, sizeof(*found) * (cap *= 2));
                    if (!grown) {
                        free(ii);
                        free(found);
                        return 1;
                    }
                    found = grown;
                }
                WISEDET_BOX_ALTER_T box = {x, y, p->width, p->height, 1, 0, 0, like};
                main_colours(thumb, &box);
                found[n++] = box;
            }
    }
    free(ii);
    qsort(found, n, sizeof(*found), by_conf);
    int kept = 0;
    for (int i = 0; i < n; i++) {
        int overlaps = 0;
        for (int k = 0; k < kept && !overlaps; k++)
            overlaps = iou(found[i].x, found[i].y, found[i].width, found[i].height, found[k].x, found[k].y, found[k].width, found[k].height) > 0.3f;
        if (!overlaps) found[kept++] = found[i];
    }
    uint64_t ret = hand_out(alg, found, kept, rst, nrst);
    free(found);
    return ret;
}

/* A BSTR path as a UTF-8 file name, with backslashes as separators. */
static char *path_of(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c == '\\') c = '/';
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | (c >> 12 & 0x3F)); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return out;
}

/* A model file: MAGIC, then version 1, training width, height and sample count as int32, then
 * the samples. Returns the samples read (caller frees) or NULL for a wrong file. */
static sample_t *read_model(const uint16_t *bstr, int32_t header[4])
{
    char *path = path_of(bstr), magic[8];
    FILE *f = path ? fopen(path, "rb") : NULL;
    free(path);
    if (!f) return NULL;
    sample_t *samples = NULL;
    if (fread(magic, 1, 8, f) == 8 && !memcmp(magic, MAGIC, 8) && fread(header, sizeof(int32_t), 4, f) == 4
        && header[0] == 1 && header[3] >= 0 && header[3] <= 1000000 && (samples = malloc(sizeof(sample_t) * (header[3] + 1)))) {
        int ok = (int)fread(samples, sizeof(sample_t), header[3], f) == header[3] && fgetc(f) == EOF;
        for (int i = 0; ok && i < header[3]; i++)
            ok = (samples[i].box.label == 1 || samples[i].box.label == -1) && samples[i].box.width > 0 && samples[i].box.height > 0;
        if (!ok) {
            free(samples);
            samples = NULL;
        }
    }
    fclose(f);
    return samples;
}

uint64_t wisedet_alg_checkModelValidation_bstr(wisedet_t *alg, const uint16_t *path)
{
    int32_t header[4];
    sample_t *samples = alg ? read_model(path, header) : NULL;
    free(samples);
    return samples ? 0 : 1;
}

uint64_t wisedet_alg_importModel_bstr(wisedet_t *alg, const uint16_t *path)
{
    int32_t header[4];
    sample_t *samples = alg ? read_model(path, header) : NULL;
    if (!samples) return 1;
    free(alg->samples);
    alg->samples = samples;
    alg->train_width = header[1];
    alg->train_height = header[2];
    alg->num_samples = header[3];
    return 0;
}

uint64_t wisedet_alg_exportModel_bstr(wisedet_t *alg, const uint16_t *bstr)
{
    char *path = alg ? path_of(bstr) : NULL;
    FILE *f = path ? fopen(path, "wb") : NULL;
    free(path);
    if (!f) return 1;
    int32_t header[4] = {1, alg->train_width, alg->train_height, alg->num_samples};
    int ok = fwrite(MAGIC, 1, 8, f) == 8 && fwrite(header, sizeof(int32_t), 4, f) == 4
          && (int)fwrite(alg->samples, sizeof(sample_t), alg->num_samples, f) == alg->num_samples;
    return (fclose(f) == 0 && ok) ? 0 : 1;
}
