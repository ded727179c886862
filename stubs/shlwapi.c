/*
 * Stand-in for the Windows shell's StrCmpLogicalW (shlwapi.dll), built by stubs/Stubs.csproj
 * into libshlwapi.so, where Mono finds it for DllImport("shlwapi.dll").
 * Compares two UTF-16 strings the way Explorer orders file names: a run of digits compares by
 * its numeric value, so "2.mp3" sorts before "10.mp3"; other characters compare without regard
 * to case. The result is negative, zero or positive.
 */
#include <stdint.h>

static int is_digit(uint16_t c)
{
    return c >= '0' && c <= '9';
}

static uint16_t fold(uint16_t c)
{
    return (c >= 'A' && c <= 'Z') ? (uint16_t)(c - 'A' + 'a') : c;
}

int StrCmpLogicalW(const uint16_t *x, const uint16_t *y)
{
    while (*x && *y)
    {
        if (is_digit(*x) && is_digit(*y))
        {
            const uint16_t *xs, *ys;
            int xn = 0, yn = 0, first = 0;

            while (*x == '0') x++;
            while (*y == '0') y++;
            for (xs = x; is_digit(*x); x++) xn++;
            for (ys = y; is_digit(*y); y++) yn++;
            /* Without leading zeros, the longer run is the larger number. */
            if (xn != yn) return xn < yn ? -1 : 1;
            for (int i = 0; i < xn && first == 0; i++)
                if (xs[i] != ys[i]) first = xs[i] < ys[i] ? -1 : 1;
            if (first != 0) return first;
            continue;
        }
        if (fold(*x) != fold(*y)) return fold(*x) < fold(*y) ? -1 : 1;
        x++;
        y++;
    }
    return (*x != 0) - (*y != 0);
}
