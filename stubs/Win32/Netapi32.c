/* Stand-in for the part of Windows' Netapi32 that NativeMethods calls: this machine is a workgroup
 * member, named by its NIS domain name, or WORKGROUP where it has none. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NET_SETUP_WORKGROUP_NAME 2

int NetGetJoinInformation(const uint16_t *server, uint16_t **name, int *status)
{
    char domain[256] = "";
    (void)server;
    if (getdomainname(domain, sizeof domain - 1) != 0 || domain[0] == '\0' || strcmp(domain, "(none)") == 0)
        strcpy(domain, "WORKGROUP");
    size_t length = strlen(domain);
    *name = malloc((length + 1) * sizeof(uint16_t));
    if (*name == NULL)
        return 8; /* ERROR_NOT_ENOUGH_MEMORY */
    for (size_t i = 0; i <= length; i++)
        (*name)[i] = (unsigned char)domain[i];
    *status = NET_SETUP_WORKGROUP_NAME;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
