/* Stand-in for the C runtime's new and delete of the 32-bit program: every block comes from one
   region reserved below 2 GiB, so its address fits the 32-bit pointer fields of the objects. */
#define _GNU_SOURCE
#include <stddef.h>
#include <string.h>
#include <sys/mman.h>

#ifndef MAP_FIXED_NOREPLACE
#define MAP_FIXED_NOREPLACE 0x100000
#endif

#define REGION_SIZE 0x40000000UL /* 1 GiB of address space; pages are only taken when touched */

/* Each block is preceded by its header; freed blocks are kept in a list for reuse. */
typedef struct BlockHeader {
    size_t size;
    struct BlockHeader *nextFree;
} BlockHeader;

static char *regionStart, *regionTop, *regionEnd;
static BlockHeader *freeBlocks;

static int reserveRegion(void)
{
    /* The first free candidate below 2 GiB; MAP_FIXED_NOREPLACE never takes over a mapping. */
    for (unsigned long base = 0x40000000UL; base >= 0x10000000UL; base -= 0x10000000UL) {
        unsigned long size = base + REGION_SIZE > 0x80000000UL ? 0x80000000UL - base : REGION_SIZE;
        void *region = mmap((void *)base, size, PROT_READ | PROT_WRITE,
                            MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_FIXED_NOREPLACE, -1, 0);
        if (region == (void *)base) {
            regionStart = regionTop = region;
            regionEnd = regionStart + size;
            return 1;
        }
        if (region != MAP_FAILED)
            munmap(region, size);
    }
    return 0;
}

/* Zeroed, 16-byte aligned, null when the region is full. */
void *new(unsigned int size)
{
    size_t rounded = ((size_t)size + 15) & ~(size_t)15;
    BlockHeader **link = &freeBlocks, *block;
    for (; *link; link = &(*link)->nextFree) {
        if ((*link)->size >= rounded) {
            block = *link;
            *link = block->nextFree;
            memset(block + 1, 0, block->size);
            return block + 1;
        }
    }
    if (!regionStart && !reserveRegion())
        return NULL;
    if ((size_t)(regionEnd - regionTop) < sizeof(BlockHeader) + rounded)
        return NULL;
    block = (BlockHeader *)regionTop;
    regionTop += sizeof(BlockHeader) + rounded;
    block->size = rounded;
    return block + 1;
}

void delete(void *pointer)
{
    if (!pointer)
        return;
    BlockHeader *block = (BlockHeader *)pointer - 1;
    block->nextFree = freeBlocks;
    freeBlocks = block;
}
