/*
 * Stand-in for libosi (the signing library's USB access layer, not available here): the app hands it the
 * USB devices it was given access to (SetUSBDevice: the connection's file descriptor and the device's raw
 * descriptors), and libeuscp lists them as key media of the USB token type. A USB token is a device: here
 * its raw descriptors are a USB device descriptor (bLength bytes; idVendor at 8, idProduct at 10, little
 * endian) followed by the token's key container (a PKCS#12 file), see $DM_HOME/usb.json in the README.
 */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

#include "osi.h"

#define OSI_MAX_DEVICES 16

typedef struct
{
    int fd;
    unsigned char *descriptors;
    int size;
} osi_device;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static osi_device g_devices[OSI_MAX_DEVICES];
static int g_count;

/*
 * A device handed over again (the same descriptors) replaces its entry; a new one is added.
 */
OSI_EXPORT void SetUSBDevice(int fd, const unsigned char *descriptors, int size)
{
    int i;
    unsigned char *copy;

    if (descriptors == NULL || size < 18)
        return;
    copy = malloc(size);
    if (copy == NULL)
        return;
    memcpy(copy, descriptors, size);

    pthread_mutex_lock(&g_lock);
    for (i = 0; i < g_count; i++)
    {
        if (g_devices[i].size == size && memcmp(g_devices[i].descriptors, copy, size) == 0)
            break;
    }
    if (i < OSI_MAX_DEVICES)
    {
        if (i < g_count)
            free(g_devices[i].descriptors);
        else
            g_count++;
        g_devices[i].fd = fd;
        g_devices[i].descriptors = copy;
        g_devices[i].size = size;
    }
    else
    {
        free(copy);
    }
    pthread_mutex_unlock(&g_lock);
}

OSI_EXPORT int OSIGetUSBDevicesCount(void)
{
    int count;

    pthread_mutex_lock(&g_lock);
    count = g_count;
    pthread_mutex_unlock(&g_lock);
    return count;
}

OSI_EXPORT int OSIGetUSBDevice(int index, unsigned short *vendorId, unsigned short *productId,
    unsigned char **data, int *dataSize)
{
    const unsigned char *d;
    int header;

    pthread_mutex_lock(&g_lock);
    if (index < 0 || index >= g_count)
    {
        pthread_mutex_unlock(&g_lock);
        return 0;
    }
    d = g_devices[index].descriptors;
    *vendorId = (unsigned short)(d[8] | (d[9] << 8));
    *productId = (unsigned short)(d[10] | (d[11] << 8));
    header = d[0] < 18 ? 18 : d[0];
    if (header > g_devices[index].size)
        header = g_devices[index].size;
    *dataSize = g_devices[index].size - header;
    *data = malloc(*dataSize > 0 ? *dataSize : 1);
    if (*data != NULL && *dataSize > 0)
        memcpy(*data, d + header, *dataSize);
    pthread_mutex_unlock(&g_lock);
    return *data != NULL;
}
