/* Stand-in for MiiKeyAPI.dll, the library of the hardware key (a licence check). There is no key
   here: whatever it is asked, it answers that no key is present. */
#include <stdint.h>

uint32_t MIIDongle_CheckHardwareKey(int product, uint32_t key) { return 0; }
uint32_t MIIDongle_XDWORDEncrypt(uint32_t value, uint8_t key) { return 0; }
