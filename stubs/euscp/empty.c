/*
 * Stand-in for the signing library's other native libraries (cac, cagui, cspb, cspe, cspib, ekc1, km.ekc1, km.fs,
 * km, ldapc, pkif, usb; not available here): the app preloads them (IEUSignCP.PreLoadLibraries), but no job calls
 * into them, so each is an empty library.
 */
