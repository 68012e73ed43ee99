/*
 * Stand-in for Windows' colour system, mscms.dll, built as libmscms.so so that Mono loads it for
 * DllImport("mscms.dll") on machines without Windows. It holds only the three exports that
 * App.Interop.ColorProfile calls. A profile handle is the address of an ICC profile in memory.
 * BOOL is a 4-byte int, sizes are in bytes, and a call with a null or too small buffer fails,
 * giving the size needed.
 */
#include <stdint.h>
#include <string.h>

typedef int BOOL;

static const char directory[] = "/usr/share/color/icc";
static const char standard_profile[] = "sRGB Color Space Profile.icm";

static BOOL copy_utf16(const char *text, uint16_t *buffer, uint32_t *size)
{
    uint32_t count = (uint32_t)strlen(text) + 1, given = *size, i;
    *size = count * 2;
    if (buffer == NULL || given < count * 2)
    {
        return 0;
    }
    for (i = 0; i < count; i++)
    {
        buffer[i] = (unsigned char)text[i];
    }
    return 1;
}

static uint32_t big_endian(const unsigned char *bytes)
{
    return (uint32_t)bytes[0] << 24 | (uint32_t)bytes[1] << 16 | (uint32_t)bytes[2] << 8 | bytes[3];
}

BOOL GetColorDirectoryW(const uint16_t *machine_name, uint16_t *buffer, uint32_t *size)
{
    return copy_utf16(directory, buffer, size);
}

BOOL GetStandardColorSpaceProfileW(const uint16_t *machine_name, uint32_t profile_id, uint16_t *profile_name, uint32_t *size)
{
    if (profile_id != 0x73524742u && profile_id != 0x57696E20u)
    {
        return 0;
    }
    return copy_utf16(standard_profile, profile_name, size);
}

BOOL GetColorProfileElement(const unsigned char *profile, uint32_t tag, uint32_t offset, uint32_t *size, void *buffer, BOOL *reference)
{
    uint32_t count = big_endian(profile + 128), i, j, start, length;
    for (i = 0; i < count; i++)
    {
        const unsigned char *entry = profile + 132 + 12 * i;
        if (big_endian(entry) != tag)
        {
            continue;
        }
        start = big_endian(entry + 4);
        length = big_endian(entry + 8);
        *reference = 0;
        for (j = 0; j < count; j++)
        {
            if (j != i && big_endian(profile + 132 + 12 * j + 4) == start)
            {
                *reference = 1;
            }
        }
        if (offset > length)
        {
            return 0;
        }
        length -= offset;
        if (buffer == NULL || *size < length)
        {
            *size = length;
            return 0;
        }
        memcpy(buffer, profile + start + offset, length);
        *size = length;
        return 1;
    }
    return 0;
}
