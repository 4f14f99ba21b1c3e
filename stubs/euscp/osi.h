/*
 * Stand-in for libosi (not available here): what libeuscp reads of the USB devices handed to libosi.
 */
#ifndef OSI_H
#define OSI_H

#define OSI_EXPORT __attribute__((visibility("default")))

OSI_EXPORT void SetUSBDevice(int fd, const unsigned char *descriptors, int size);

/* The number of devices handed over so far. */
OSI_EXPORT int OSIGetUSBDevicesCount(void);

/* Device index: its vendor and product ids and a malloc'ed copy of what it stores after its device
 * descriptor (free it). 0 when there is no such device. */
OSI_EXPORT int OSIGetUSBDevice(int index, unsigned short *vendorId, unsigned short *productId,
    unsigned char **data, int *dataSize);

#endif
