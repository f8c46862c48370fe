/* Stand-in for the store's lock (licence) service module StoreSdk. A licence server is not
 * rebuilt: every validation is refused with LockResultCode.NotRunFromArio (-7). */
#include <stdlib.h>
#include <string.h>

#define NOT_RUN_FROM_ARIO (-7)
typedef void (*validate_cb)(int payload, const char *orderID, int result);

int ValidatePurchase(const char *productID, char **orderID)
{
    (void)productID;
    *orderID = strdup("");
    return NOT_RUN_FROM_ARIO;
}

/* The request is accepted (0); its answer, a refusal, goes to the callback. */
int ValidatePurchaseAsync(const char *packageName, int payload, validate_cb cb)
{
    (void)packageName;
    if (cb) cb(payload, "", NOT_RUN_FROM_ARIO);
    return 0;
}
