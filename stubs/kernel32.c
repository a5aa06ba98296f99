/* A plain stand-in for the one call that this project makes into Windows' kernel32.dll, for a machine
 * without Windows. The machine's default locale is taken to be en-US. */
#include <stdint.h>

#define LOCALE_NEUTRAL 0x0000
#define LOCALE_USER_DEFAULT 0x0400
#define LOCALE_SYSTEM_DEFAULT 0x0800
#define MACHINE_DEFAULT_LOCALE 0x0409
#define SUBLANG_NEUTRAL 0x00
#define SUBLANG_DEFAULT 0x01

uint32_t ConvertDefaultLocale(uint32_t locale)
{
    if (locale == LOCALE_NEUTRAL || locale == LOCALE_USER_DEFAULT || locale == LOCALE_SYSTEM_DEFAULT)
        return MACHINE_DEFAULT_LOCALE;
    /* An LCID is a sort id (bits 16-19) over a language id: sublanguage in bits 10-15, primary language in bits 0-9. */
    if (((locale >> 10) & 0x3F) == SUBLANG_NEUTRAL)
        return locale | (SUBLANG_DEFAULT << 10);
    return locale;
}
