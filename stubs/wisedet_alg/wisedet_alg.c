/* Stand-in for wisedet_alg.dll, the maker's detector, which can't be had here. Built as
 * libwisedet_alg.so beside the program; every entry point returns 0 on success. */
#include <stdint.h>
#include <stdlib.h>

typedef struct {
    int x, y, width, height, label, color1, color2;
    float conf;
} WISEDET_BOX_ALTER_T;

typedef struct {
    unsigned sensitivity;
    int train_width, train_height;
    int num_samples;
} wisedet_t;

uint64_t wisedet_alg_create(void **handle)
{
    *handle = calloc(1, sizeof(wisedet_t));
    return *handle ? 0 : 1;
}

uint64_t wisedet_alg_init(wisedet_t *alg)
{
    if (!alg) return 1;
    alg->sensitivity = 80;
    alg->num_samples = 0;
    return 0;
}

uint64_t wisedet_alg_destroy(wisedet_t *alg)
{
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
    *trained = alg->num_samples > 0;
    return 0;
}
