/* Stand-in for the image library's CImage members that the jobs call: the constructor
   (ImageCreate), the release of the shared pixel memory (RefCntMemRelease) and the byte type's
   MinVal/MaxVal (ByteImageMinimum/ByteImageMaximum). Layout, in bytes: 4 width, 8 height,
   12 bands, 16 type_info*, 32 band size, 36 pixel stride, 40 row stride, 44 first pixel, 48 the
   pixel block, whose first int is its reference count. */
#include <stdint.h>

void *new(unsigned int size);
void delete(void *pointer);

typedef struct { int width, height, bands; } CShape;

#define FIELD(image, offset) (*(int32_t *)((char *)(image) + (offset)))
#define PIXELS_OFFSET 16 /* keeps the pixels 16-byte aligned after the count */

void *ImageCreate(void *image, CShape shape, void *typeInfo, int bandSize)
{
    unsigned int rowStride = (unsigned int)(shape.width * shape.bands * bandSize);
    char *block = new(PIXELS_OFFSET + rowStride * (unsigned int)shape.height);
    FIELD(image, 0) = 0;
    FIELD(image, 4) = shape.width;
    FIELD(image, 8) = shape.height;
    FIELD(image, 12) = shape.bands;
    FIELD(image, 16) = (int32_t)(intptr_t)typeInfo;
    FIELD(image, 32) = bandSize;
    FIELD(image, 36) = shape.bands * bandSize;
    FIELD(image, 40) = (int32_t)rowStride;
    FIELD(image, 44) = block ? (int32_t)(intptr_t)(block + PIXELS_OFFSET) : 0;
    FIELD(image, 48) = (int32_t)(intptr_t)block;
    if (block)
        *(int32_t *)block = 1;
    return image;
}

/* Drops this image's reference; the last one frees the pixels. */
void RefCntMemRelease(int32_t *memory)
{
    int32_t *block = (int32_t *)(intptr_t)*memory;
    if (block && --*block == 0)
        delete(block);
    *memory = 0;
}

unsigned char ByteImageMinimum(void *image) { return 0; }
unsigned char ByteImageMaximum(void *image) { return 255; }
