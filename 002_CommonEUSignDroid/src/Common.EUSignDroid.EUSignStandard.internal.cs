/*
 * Wraps native entry points for certificate lookup, certificate-request parsing and private-key
 * handling in methods that return an integer status. Each method turns its managed arguments into
 * EUMarshal buffers and calls the native function. A nonzero native result is handed back
 * unchanged as the error code, and output is copied out of the buffers only after a zero result.
 * An EUSignCPException becomes its errorCode, any other exception becomes EU_ERROR_UNKNOWN, and
 * out parameters are preset so every early return leaves them at a known default. Buffers the
 * native side fills are released in finally blocks through FreeData, FreeCRInfoInternal or
 * FreeCertOwnerInfoInternal.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		#region private methods
		/// <summary>
		/// Asks the native side for the certificates matching a key-info blob, querying the given
		/// CMP servers and ports, and returns the certificates as one byte array. The status scheme
		/// set out here (0 on success, a native code passed through, errorCode from
		/// EUSignCPException, EU_ERROR_UNKNOWN for other exceptions) is repeated by nearly every
		/// method below.
		/// </summary>
		private static int GetCertificatesByKeyInfoInternal(byte[] privKeyInfo, string[] CMPServers, string[] CMPServersPorts, out byte[] certificates)
		{
			// Declared outside the try so the finally block can reach it, and set to null so that
			// block can skip FreeData when construction never happened.
			EUMarshal certificatesData = null;
			// Preset so every error return leaves the caller with null rather than a partial
			// array.
			certificates = null;

			try
			{
				EUMarshal privKeyInfoData = new EUMarshal(privKeyInfo);
				EUMarshal CMPServersData = new EUMarshal(CMPServers);
				EUMarshal CMPServersPortsData = new EUMarshal(CMPServersPorts);

				// The true argument makes an output buffer. Its DataPtr and BinaryDataLengthPtr
				// let the native call hand back both the data and its length, which GetBinaryData
				// later reads.
				certificatesData = new EUMarshal(true);

				IntPtr result = EUGetCertificatesByKeyInfo(
					privKeyInfoData.DataPtr,
					privKeyInfoData.DataLength,
					CMPServersData.DataPtr,
					CMPServersPortsData.DataPtr,
					certificatesData.DataPtr,
					certificatesData.BinaryDataLengthPtr);

				// The native status comes back pointer-sized and is narrowed to int. Any nonzero
				// value is an error code returned as-is, before anything is read from the output
				// buffer.
				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				// Copies the native output into a managed array before the finally block frees it.
				certificates = certificatesData.GetBinaryData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Runs on success, native failure and exception alike, so the native-filled buffer
				// is released on every path.
				if (certificatesData != null)
					certificatesData.FreeData();
			}

			return 0;
		}

		/// <summary>
		/// Fetches certificates from the given LDAP servers and ports by an EDRPOU code. The key
		/// type and key usage are widened to pointer-sized values as the native signature needs.
		/// Apart from that, it follows the same buffer and status pattern as
		/// GetCertificatesByKeyInfoInternal.
		/// </summary>
		private static int GetCertificatesFromLDAPByEDRPOUCodeInternal(string edrpouCode,
			int certKeyType, int keyUsage, string[] LDAPServers, string[] LDAPServersPorts, out byte[] certificates)
		{
			EUMarshal certificatesData = null;
			certificates = null;

			try
			{
				EUMarshal edrpouCodeData = new EUMarshal(edrpouCode);
				EUMarshal LDAPServersData = new EUMarshal(LDAPServers);
				EUMarshal LDAPServersPortsData = new EUMarshal(LDAPServersPorts);

				certificatesData = new EUMarshal(true);

				IntPtr result = EUGetCertificatesFromLDAPByEDRPOUCode(
					edrpouCodeData.DataPtr,
					(IntPtr)certKeyType,
					(IntPtr)keyUsage,
					LDAPServersData.DataPtr,
					LDAPServersPortsData.DataPtr,
					certificatesData.DataPtr,
					certificatesData.BinaryDataLengthPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				certificates = certificatesData.GetBinaryData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (certificatesData != null)
					certificatesData.FreeData();
			}

			return 0;
		}

		/// <summary>
		/// Releases the request info whose address sits in an EUMarshal slot. It returns 0 when
		/// there is nothing to free: a null wrapper, a zero DataPtr, or a zero stored address. Only
		/// an exception raised while reading or freeing turns into EU_ERROR_UNKNOWN, so the finally
		/// block that calls it never gets an error from it.
		/// </summary>
		private static int FreeCRInfoInternal(EUMarshal crInfo)
		{
			if (crInfo == null)
				return 0;

			try
			{
				if (crInfo.DataPtr == IntPtr.Zero)
					return 0;

				// GetPointerData also frees the slot, so the stored pointer is read once.
				IntPtr info = crInfo.GetPointerData();
				// A zero address means the native side wrote nothing, for example after a failed
				// EUGetCRInfo. EUFreeCRInfo is then skipped.
				if (info != IntPtr.Zero)
					EUFreeCRInfo(info);
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Parses a certificate request through the native side and builds a managed EU_CR_INFO
		/// from the returned info pointer and the original request bytes. It returns an empty
		/// EU_CR_INFO whenever a nonzero status is returned.
		/// </summary>
		private static int GetCRInfoInternal(byte[] request, out EU_CR_INFO crInfo)
		{
			EUMarshal crInfoData = null;
			crInfo = new EU_CR_INFO();

			try
			{
				EUMarshal reqData = new EUMarshal(request);

				// A one-pointer slot receives the address of the request info the native side
				// allocates. The whole slot is cleared before the call, so
				// FreeCRInfoInternal can tell whether anything was written.
				crInfoData = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				Marshal.WriteIntPtr(crInfoData.DataPtr, IntPtr.Zero);

				IntPtr result = EUGetCRInfo(
					reqData.DataPtr,
					reqData.DataLength,
					crInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				// The request array is passed along with the native info pointer, so the managed
				// structure is built from both.
				crInfo = new IEUSignCP.EU_CR_INFO(crInfoData.GetPointerData(), request);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Runs on every path, including the early return after a nonzero native status.
				// Native info allocated for a failed call is therefore still offered to
				// FreeCRInfoInternal.
				FreeCRInfoInternal(crInfoData);
			}

			return 0;
		}

		/// <summary>
		/// Asks the native side for a key medium and reads the chosen type and device indices back.
		/// The medium is seeded with -1 for both indices before it is marshalled.
		/// </summary>
		private static int GetPrivatekeyMediaInternal(out EU_KEY_MEDIA keyMedia)
		{
			keyMedia = new EU_KEY_MEDIA(-1, -1, null);
			try
			{
				EUMarshal keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUGetPrivateKeyMedia(keyMediaData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				// The native side wrote into the same buffer that carried the -1 seed, so the
				// structure is rebuilt from that buffer rather than reused.
				keyMedia = new EU_KEY_MEDIA(keyMediaData.DataPtr);
				// A zero status with both indices still -1 is treated as a failure. For example,
				// typeIndex -1 and deviceIndex -1 give EU_ERROR_UNKNOWN, but typeIndex 0 with
				// deviceIndex -1 counts as success.
				if (keyMedia.typeIndex == -1 && keyMedia.deviceIndex == -1)
					return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Same as GetPrivatekeyMediaInternal, but also passes a caption string to the native call.
		/// The same -1/-1 check decides whether a zero status really produced a medium.
		/// </summary>
		private static int GetPrivatekeyMediaExInternal(string caption, out EU_KEY_MEDIA keyMedia)
		{
			keyMedia = new EU_KEY_MEDIA(-1, -1, null);
			try
			{
				EUMarshal captionData = new EUMarshal(caption);
				EUMarshal keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUGetPrivateKeyMediaEx(captionData.DataPtr, keyMediaData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				keyMedia = new EU_KEY_MEDIA(keyMediaData.DataPtr);
				if (keyMedia.typeIndex == -1 && keyMedia.deviceIndex == -1)
					return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Gets the description of the key-media type at typeIndex into a fixed 257-byte buffer,
		/// then reads it back as a string. A nonzero status, for example at an index past the last
		/// type, is returned and leaves the description null.
		/// </summary>
		private static int EnumKeyMediaTypesInternal(Int32 typeIndex, out string typeDescription)
		{
			typeDescription = null;

			try
			{
				EUMarshal typeDescriptionData = new EUMarshal(257);

				IntPtr result = EUEnumKeyMediaTypes((IntPtr)typeIndex, typeDescriptionData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				typeDescription = typeDescriptionData.GetStringData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Gets the description of one device within a media type, using the same fixed 257-byte
		/// buffer and string read-back as EnumKeyMediaTypesInternal.
		/// </summary>
		private static int EnumKeyMediaDevicesInternal(Int32 typeIndex, Int32 deviceIndex, out string deviceDescription)
		{
			deviceDescription = null;

			try
			{
				EUMarshal deviceDescriptionData = new EUMarshal(257);

				IntPtr result = EUEnumKeyMediaDevices((IntPtr)typeIndex, (IntPtr)deviceIndex, deviceDescriptionData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				deviceDescription = deviceDescriptionData.GetStringData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Any nonzero native value counts as true. There is no native status here, so the only
		/// error this returns is EU_ERROR_UNKNOWN from an exception.
		/// </summary>
		private static int IsPrivateKeyReadedInternal(out bool isPrivKeyReaded)
		{
			isPrivKeyReaded = false;

			try
			{
				isPrivKeyReaded = (EUIsPrivateKeyReaded() != 0);
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Calls the native reset and returns 0 unless that call throws.
		/// </summary>
		private static int ResetPrivateKeyInternal()
		{
			try
			{
				EUResetPrivateKey();
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Reads a private key from the given medium and returns the owner information of its
		/// certificate.
		/// </summary>
		private static int ReadPrivateKeyInternal(EU_KEY_MEDIA keyMedia, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal keyMediaData = new EUMarshal(keyMedia);

				// The owner-info buffer has the fixed native struct size. Its leading 32-bit field
				// is zeroed before the call, so it holds a known value even if the native call
				// fails and the finally block still passes it to FreeCertOwnerInfoInternal.
				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUReadPrivateKey(
					keyMediaData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				// Copies the owner info into a managed structure. This must happen before the
				// finally block hands the buffer to FreeCertOwnerInfoInternal.
				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				// IntPtr.Zero stands for "no context" here. The Ctx variants below pass their
				// context instead.
				FreeCertOwnerInfoInternal(certOwnerInfoData, IntPtr.Zero);
			}

			return 0;
		}

		/// <summary>
		/// Same flow as ReadPrivateKeyInternal, but the key comes as raw bytes with their length
		/// plus a password instead of a key medium.
		/// </summary>
		private static int ReadPrivateKeyBinaryInternal(byte[] privateKey, string password, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal privateKeyData = new EUMarshal(privateKey);
				EUMarshal passwordData = new EUMarshal(password);

				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUReadPrivateKeyBinary(
					privateKeyData.DataPtr,
					privateKeyData.DataLength,
					passwordData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertOwnerInfoInternal(certOwnerInfoData, IntPtr.Zero);
			}

			return 0;
		}

		/// <summary>
		/// Same flow as ReadPrivateKeyInternal, but the key is named by a file path and opened with
		/// a password.
		/// </summary>
		private static int ReadPrivateKeyFileInternal(string privateKeyFileName, string password, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal privateKeyFileNameData = new EUMarshal(privateKeyFileName);
				EUMarshal passwordData = new EUMarshal(password);

				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUReadPrivateKeyFile(
					privateKeyFileNameData.DataPtr,
					passwordData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertOwnerInfoInternal(certOwnerInfoData, IntPtr.Zero);
			}

			return 0;
		}

		/// <summary>
		/// Differs from ReadPrivateKeyInternal only in passing IntPtr.Zero instead of a marshalled
		/// key medium to EUReadPrivateKey.
		/// </summary>
		private static int ReadFixedPrivateKeyInternal(out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUReadPrivateKey(
					IntPtr.Zero,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertOwnerInfoInternal(certOwnerInfoData, IntPtr.Zero);
			}

			return 0;
		}

		/// <summary>
		/// Hands a private-key context to the native release function. The handles that the Ctx
		/// read methods below return are of this kind.
		/// </summary>
		private static int CtxFreePrivateKeyInternal(IntPtr privateKeyContext)
		{
			try
			{
				EUCtxFreePrivateKey(privateKeyContext);
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Reads a private key within a library context and returns both a new private-key context
		/// handle and the certificate owner info.
		/// </summary>
		private static int CtxReadPrivateKeyInternal(IntPtr context, EU_KEY_MEDIA keyMedia,
			out IntPtr privateKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			// Preset to zero so a failed call never returns a stale handle.
			privateKeyContext = IntPtr.Zero;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal keyMediaData = new EUMarshal(keyMedia);
				// A one-pointer slot into which the native side writes the new private-key context
				// handle.
				EUMarshal privateKeyContextData = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUCtxReadPrivateKey(
					context,
					keyMediaData.DataPtr,
					privateKeyContextData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				// The handle is read from the slot only after a zero status. The caller then owns
				// it and releases it through CtxFreePrivateKeyInternal.
				privateKeyContext = privateKeyContextData.GetPointerData();
				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Passes the library context, not IntPtr.Zero, so the owner info is freed within
				// the same context that produced it.
				FreeCertOwnerInfoInternal(certOwnerInfoData, context);
			}

			return 0;
		}

		/// <summary>
		/// Context variant of ReadPrivateKeyBinaryInternal. It returns a private-key context handle
		/// through a one-pointer slot, as CtxReadPrivateKeyInternal does.
		/// </summary>
		private static int CtxReadPrivateKeyBinaryInternal(IntPtr context, byte[] privateKey, string password,
			out IntPtr privateKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			privateKeyContext = IntPtr.Zero;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal privateKeyData = new EUMarshal(privateKey);
				EUMarshal passwordData = new EUMarshal(password);
				EUMarshal privateKeyContextData = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUCtxReadPrivateKeyBinary(
					context,
					privateKeyData.DataPtr,
					privateKeyData.DataLength,
					passwordData.DataPtr,
					privateKeyContextData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				privateKeyContext = privateKeyContextData.GetPointerData();
				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertOwnerInfoInternal(certOwnerInfoData, context);
			}

			return 0;
		}

		/// <summary>
		/// Context variant of ReadPrivateKeyFileInternal. It returns a private-key context handle
		/// through a one-pointer slot, as CtxReadPrivateKeyInternal does.
		/// </summary>
		private static int CtxReadPrivateKeyFileInternal(IntPtr context, string privateKeyFileName, string password,
			out IntPtr privateKeyContext, out EU_CERT_OWNER_INFO certOwnerInfo)
		{
			EUMarshal certOwnerInfoData = null;
			privateKeyContext = IntPtr.Zero;
			certOwnerInfo = new EU_CERT_OWNER_INFO();

			try
			{
				EUMarshal privateKeyFileNameData = new EUMarshal(privateKeyFileName);
				EUMarshal passwordData = new EUMarshal(password);
				EUMarshal privateKeyContextData = new EUMarshal(Marshal.SizeOf(typeof(IntPtr)));
				certOwnerInfoData = new EUMarshal(EUMarshal.EU_CERT_OWNER_INFO_SIZE);
				Marshal.WriteInt32(certOwnerInfoData.DataPtr, 0);

				IntPtr result = EUCtxReadPrivateKeyFile(
					context,
					privateKeyFileNameData.DataPtr,
					passwordData.DataPtr,
					privateKeyContextData.DataPtr,
					certOwnerInfoData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				privateKeyContext = privateKeyContextData.GetPointerData();
				certOwnerInfo = new IEUSignCP.EU_CERT_OWNER_INFO(certOwnerInfoData.DataPtr);
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertOwnerInfoInternal(certOwnerInfoData, context);
			}

			return 0;
		}

		/// <summary>
		/// Reports whether a key medium is hardware. With bSelect set, keyMedia is ignored and an
		/// empty EUMarshal is passed in its place. Otherwise the given medium is marshalled.
		/// </summary>
		private static int IsHardwareKeyMediaInternal(bool bSelect, EU_KEY_MEDIA keyMedia, out bool isHardware)
		{
			isHardware = false;

			try
			{
				// An int-sized buffer the native side writes its answer into, which GetBoolData
				// then reads.
				EUMarshal isHardwareData = new EUMarshal(EUMarshal.INT_SIZE);

				EUMarshal keyMediaData;
				if (bSelect)
					keyMediaData = new EUMarshal();
				else
					keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUIsHardwareKeyMedia(keyMediaData.DataPtr, isHardwareData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				isHardware = isHardwareData.GetBoolData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Same bSelect handling as IsHardwareKeyMediaInternal. It reports whether a private key
		/// exists on the medium through an int-sized result buffer.
		/// </summary>
		private static int IsPrivateKeyExistsInternal(bool bSelect, EU_KEY_MEDIA keyMedia, out bool isExists)
		{
			isExists = false;

			try
			{
				EUMarshal isExistsData = new EUMarshal(EUMarshal.INT_SIZE);

				EUMarshal keyMediaData;
				if (bSelect)
					keyMediaData = new EUMarshal();
				else
					keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUIsPrivateKeyExists(keyMediaData.DataPtr, isExistsData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				isExists = isExistsData.GetBoolData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Generates a private key and, as asked, its key info and certificate requests. It uses
		/// one native call and takes many optional outputs.
		/// </summary>
		private static int GeneratePrivateKeyInternal(bool bSelect, bool bFormat, EU_KEY_MEDIA keyMedia,
			Int32 UAKeysType, Int32 UADSKeysSpec, Int32 UAKEPKeysSpec, string UAParamsPath,
			Int32 internationalKeysType, Int32 internationalKeysSpec, string internationalParamsPath,
			bool useUserInfo, EU_USER_INFO userInfo,
			string extKeyUsages,
			ref byte[] privKey, ref byte[] privKeyInfo,
			ref byte[] UARequest, ref string UAReqFileName,
			ref byte[] UAKEPRequest, ref string UAKEPReqFileName,
			ref byte[] internationalRequest, ref string internationalReqFileName)
		{
			EUMarshal privKeyData = null;
			EUMarshal privKeyInfoData = null;
			EUMarshal UARequestData = null;
			EUMarshal UAKEPRequestData = null;
			EUMarshal internationalRequestData = null;

			try
			{
				// Every argument starts as an empty EUMarshal and is replaced only when the
				// matching input is given. Parts the caller did not ask for are passed as empty
				// wrappers.
				EUMarshal keyMediaData = new EUMarshal();
				EUMarshal UAReqFileNameData = new EUMarshal();
				EUMarshal UAKEPReqFileNameData = new EUMarshal();
				EUMarshal internationalReqFileNameData = new EUMarshal();
				EUMarshal UAParamsPathData = new EUMarshal(UAParamsPath);
				EUMarshal internationalParamsPathData = new EUMarshal(internationalParamsPath);
				EUMarshal userInfoData = new EUMarshal();
				EUMarshal extKeyUsagesData = new EUMarshal();

				// Assigned inside the try so the finally block can free whichever object each
				// variable ends up holding, placeholder or real buffer.
				privKeyData = new EUMarshal();
				privKeyInfoData = new EUMarshal();
				UARequestData = new EUMarshal();
				UAKEPRequestData = new EUMarshal();
				internationalRequestData = new EUMarshal();

				if (!bSelect)
					keyMediaData = new EUMarshal(keyMedia);
				if (useUserInfo)
					userInfoData = new EUMarshal(userInfo);
				if (extKeyUsages != null)
					extKeyUsagesData = new EUMarshal(extKeyUsages);
				// A non-null ref argument only works as a request flag, and its content is
				// ignored. For example, privKey = new byte[0] with UAReqFileName = null gets a
				// real output buffer for the key but only an empty wrapper for the file name.
				if (privKey != null)
					privKeyData = new EUMarshal(true);
				if (privKeyInfo != null)
					privKeyInfoData = new EUMarshal(true);
				if (UARequest != null)
					UARequestData = new EUMarshal(true);
				// File-name outputs get fixed buffers of EU_PATH_MAX_LENGTH for the native side to
				// write a path into, rather than the growable binary outputs.
				if (UAReqFileName != null)
					UAReqFileNameData = new EUMarshal(IEUSignCP.EU_PATH_MAX_LENGTH);
				if (UAKEPRequest != null)
					UAKEPRequestData = new EUMarshal(true);
				if (UAKEPReqFileName != null)
					UAKEPReqFileNameData = new EUMarshal(IEUSignCP.EU_PATH_MAX_LENGTH);
				if (internationalRequest != null)
					internationalRequestData = new EUMarshal(true);
				if (internationalReqFileName != null)
					internationalReqFileNameData = new EUMarshal(IEUSignCP.EU_PATH_MAX_LENGTH);

				IntPtr result = EUGeneratePrivateKeyEx(
					keyMediaData.DataPtr,
					bFormat ? 1 : 0,
					(IntPtr)UAKeysType, (IntPtr)UADSKeysSpec, (IntPtr)UAKEPKeysSpec, UAParamsPathData.DataPtr,
					(IntPtr)internationalKeysType, (IntPtr)internationalKeysSpec, internationalParamsPathData.DataPtr,
					userInfoData.DataPtr,
					extKeyUsagesData.DataPtr,
					privKeyData.DataPtr, privKeyData.BinaryDataLengthPtr,
					privKeyInfoData.DataPtr, privKeyInfoData.BinaryDataLengthPtr,
					UARequestData.DataPtr, UARequestData.BinaryDataLengthPtr, UAReqFileNameData.DataPtr,
					UAKEPRequestData.DataPtr, UAKEPRequestData.BinaryDataLengthPtr, UAKEPReqFileNameData.DataPtr,
					internationalRequestData.DataPtr, internationalRequestData.BinaryDataLengthPtr, internationalReqFileNameData.DataPtr);

				int uiResult = (int)result;
				// On a nonzero status the ref arguments keep whatever the caller passed, because
				// they are overwritten only further down.
				if (uiResult != 0)
					return uiResult;

				// Each requested output replaces the caller's flag value with the native result.
				// Outputs that were not requested stay null.
				if (privKey != null)
					privKey = privKeyData.GetBinaryData();
				if (privKeyInfo != null)
					privKeyInfo = privKeyInfoData.GetBinaryData();
				if (UARequest != null)
					UARequest = UARequestData.GetBinaryData();
				if (UAReqFileName != null)
					UAReqFileName = UAReqFileNameData.GetStringData();
				if (UAKEPRequest != null)
					UAKEPRequest = UAKEPRequestData.GetBinaryData();
				if (UAKEPReqFileName != null)
					UAKEPReqFileName = UAKEPReqFileNameData.GetStringData();
				if (internationalRequest != null)
					internationalRequest = internationalRequestData.GetBinaryData();
				if (internationalReqFileName != null)
					internationalReqFileName = internationalReqFileNameData.GetStringData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				// Frees the five binary output buffers on every path, whether each holds native
				// data or is still a placeholder.
				if (privKeyData != null)
					privKeyData.FreeData();
				if (privKeyInfoData != null)
					privKeyInfoData.FreeData();
				if (UARequestData != null)
					UARequestData.FreeData();
				if (UAKEPRequestData != null)
					UAKEPRequestData.FreeData();
				if (internationalRequestData != null)
					internationalRequestData.FreeData();
			}

			return 0;
		}

		/// <summary>
		/// Runs the native password change for a key medium. With bSelect set, an empty EUMarshal
		/// replaces the medium.
		/// </summary>
		private static int SetKeyMediaPassword(bool bSelect, EU_KEY_MEDIA keyMedia)
		{
			try
			{
				EUMarshal keyMediaData;
				if (bSelect)
					keyMediaData = new EUMarshal();
				else
					keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUSetKeyMediaPassword(keyMediaData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// With bSelect set, both the medium and newPassword are replaced by empty wrappers, so the
		/// given password is not passed on. Only with bSelect clear are both marshalled.
		/// </summary>
		private static int ChangePrivateKeyPasswordInternal(bool bSelect, EU_KEY_MEDIA keyMedia, string newPassword)
		{
			try
			{
				EUMarshal keyMediaData = new EUMarshal();
				EUMarshal newPasswordData = new EUMarshal();

				if (!bSelect)
				{
					keyMediaData = new EUMarshal(keyMedia);
					newPasswordData = new EUMarshal(newPassword);
				}

				IntPtr result = EUChangePrivateKeyPassword(keyMediaData.DataPtr, newPasswordData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Re-encrypts a software private key under a new password and returns the re-encrypted key
		/// bytes. The native output buffer is freed in the finally block after the copy.
		/// </summary>
		private static int ChangeSoftwarePrivateKeyPasswordInternal(byte[] privKeySource, string oldPassword, string newPassword,
			out byte[] privKeyTarget)
		{
			EUMarshal privKeyTargetData = null;
			privKeyTarget = null;

			try
			{
				EUMarshal privKeySourceData = new EUMarshal(privKeySource);
				EUMarshal oldPasswordData = new EUMarshal(oldPassword);
				EUMarshal newPasswordData = new EUMarshal(newPassword);

				privKeyTargetData = new EUMarshal(true);

				IntPtr result = EUChangeSoftwarePrivateKeyPassword(
					privKeySourceData.DataPtr,
					privKeySourceData.DataLength,
					oldPasswordData.DataPtr,
					newPasswordData.DataPtr,
					privKeyTargetData.DataPtr,
					privKeyTargetData.BinaryDataLengthPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				privKeyTarget = privKeyTargetData.GetBinaryData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (privKeyTargetData != null)
					privKeyTargetData.FreeData();
			}

			return 0;
		}

		/// <summary>
		/// Copies a private key from a source medium to a target medium. With bSelect set, both
		/// media are replaced by empty wrappers, and with it clear, both are marshalled.
		/// </summary>
		private static int BackupPrivateKeyInternal(bool bSelect, EU_KEY_MEDIA sourceKeyMedia, EU_KEY_MEDIA targetKeyMedia)
		{
			try
			{
				EUMarshal sourceKeyMediaData = new EUMarshal();
				EUMarshal targetKeyMediaData = new EUMarshal();

				if (!bSelect)
				{
					sourceKeyMediaData = new EUMarshal(sourceKeyMedia);
					targetKeyMediaData = new EUMarshal(targetKeyMedia);
				}

				IntPtr result = EUBackupPrivateKey(sourceKeyMediaData.DataPtr, targetKeyMediaData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Destroys the private key on a medium. With bSelect set, an empty wrapper replaces the
		/// medium.
		/// </summary>
		private static int DestroyPrivateKeyInternal(bool bSelect, EU_KEY_MEDIA keyMedia)
		{
			try
			{
				EUMarshal keyMediaData = new EUMarshal();

				if (!bSelect)
					keyMediaData = new EUMarshal(keyMedia);

				IntPtr result = EUDestroyPrivateKey(keyMediaData.DataPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}

			return 0;
		}

		/// <summary>
		/// Reads the key-info blob for the key on a medium. GetCertificatesByKeyInfoInternal
		/// accepts a blob of this kind as its input.
		/// </summary>
		private static int GetKeyInfoInternal(EU_KEY_MEDIA keyMedia, out byte[] privKeyInfo)
		{
			EUMarshal privKeyInfoData = null;
			privKeyInfo = null;

			try
			{
				EUMarshal keyMediaData = new EUMarshal(keyMedia);

				privKeyInfoData = new EUMarshal(true);

				IntPtr result = EUGetKeyInfo(
					keyMediaData.DataPtr,
					privKeyInfoData.DataPtr,
					privKeyInfoData.BinaryDataLengthPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				privKeyInfo = privKeyInfoData.GetBinaryData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (privKeyInfoData != null)
					privKeyInfoData.FreeData();
			}

			return 0;
		}

		/// <summary>
		/// Same as GetKeyInfoInternal, but the key is given as raw bytes with their length plus a
		/// password instead of a medium.
		/// </summary>
		private static int GetKeyInfoBinaryInternal(byte[] privateKey, string password, out byte[] privKeyInfo)
		{
			EUMarshal privKeyInfoData = null;
			privKeyInfo = null;

			try
			{
				EUMarshal privateKeyData = new EUMarshal(privateKey);
				EUMarshal passwordData = new EUMarshal(password);

				privKeyInfoData = new EUMarshal(true);

				IntPtr result = EUGetKeyInfoBinary(
					privateKeyData.DataPtr, privateKeyData.DataLength,
					passwordData.DataPtr,
					privKeyInfoData.DataPtr, privKeyInfoData.BinaryDataLengthPtr);

				int uiResult = (int)result;
				if (uiResult != 0)
					return uiResult;

				privKeyInfo = privKeyInfoData.GetBinaryData();
			}
			catch (EUSignCPException ex)
			{
				return ex.errorCode;
			}
			catch (Exception)
			{
				return IEUSignCP.EU_ERROR_UNKNOWN;
			}
			finally
			{
				if (privKeyInfoData != null)
					privKeyInfoData.FreeData();
			}

			return 0;
		}
		#endregion
	}
}
