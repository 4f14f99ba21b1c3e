/*
 * Wraps native key, certificate and hashing calls behind private static methods that return an
 * integer error code instead of throwing. Most methods follow one pattern: marshal managed inputs
 * into EUMarshal buffers, call the matching EU* native function with their pointers, return its
 * code if it is not EU_ERROR_NONE, then read the output buffers back into managed values. In most
 * methods an EUSignCPException becomes its errorCode and any other exception becomes
 * EU_ERROR_UNKNOWN. Output buffers are released in finally blocks. Several hashing methods form
 * begin, continue and end sequences that share a native hash state or a context handle, which the
 * caller must carry between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		/// <summary>
		/// Reads key information from a password-protected private key file. On success privKeyInfo
		/// receives the bytes read back from the output buffer; on any failure it stays null and
		/// the native or mapped error code is returned.
		/// </summary>
		private static int GetKeyInfoFileInternal( string privateKeyFile, string password, out byte[] privKeyInfo )
		{
			// Declared outside try so the finally block can release the output buffer. If
			// marshalling an input throws first, it stays null and the null check skips the free.
			EUMarshal privKeyInfoPtr = null;
			privKeyInfo = null;
			try
			{
				EUMarshal privateKeyFilePtr = new EUMarshal( privateKeyFile, true );
				EUMarshal passwordPtr = new EUMarshal( password, true );
				privKeyInfoPtr = new EUMarshal( true );

				int returnValue = (int)EUGetKeyInfoFile( privateKeyFilePtr.DataPtr,
					passwordPtr.DataPtr, privKeyInfoPtr.DataPtr, privKeyInfoPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				// Read before the finally block runs, so the bytes are taken while the output
				// buffer is still allocated.
				privKeyInfo = privKeyInfoPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( privKeyInfoPtr != null )
					privKeyInfoPtr.FreeData();
			}
		}

		/// <summary>
		/// Fetches the certificate of the key in privateKeyContext that matches certKeyType and
		/// keyUsage. It returns both the parsed info structure and the raw certificate bytes; on
		/// failure info stays a default EU_CERT_INFO_EX and certificate stays null.
		/// </summary>
		private static int CtxGetOwnCertificateInternal( IntPtr privateKeyContext, int certKeyType, int keyUsage,
			out EU_CERT_INFO_EX info, out byte[] certificate )
		{
			EUMarshal infoPtr = null;
			EUMarshal certificatePtr = null;
			info = new EU_CERT_INFO_EX();
			certificate = null;
			try
			{
				// A single pointer-sized cell that the native call fills with the address of its
				// info structure.
				infoPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				// Zeroed so the cell holds a known value if the native call fails before writing
				// it; the finally block passes this cell to FreeCertInfoInternalEx on every path.
				Marshal.WriteIntPtr( infoPtr.DataPtr, IntPtr.Zero );

				certificatePtr = new EUMarshal( true, privateKeyContext );
				// The integer key type and usage are widened to IntPtr to fit the native
				// signature.
				int returnValue = (int)EUCtxGetOwnCertificate( privateKeyContext, (IntPtr)certKeyType, (IntPtr)keyUsage,
					infoPtr.DataPtr, certificatePtr.DataPtr, certificatePtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				// Built from the pointer the native call wrote. This happens before finally hands
				// the same cell to FreeCertInfoInternalEx, so the native structure is still
				// allocated while it is read.
				info = new EU_CERT_INFO_EX( infoPtr.GetPointerData( true ) );
				certificate = certificatePtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertInfoInternalEx( infoPtr, privateKeyContext );
				if( certificatePtr != null )
					certificatePtr.FreeData();
			}
		}

		/// <summary>
		/// Same flow as CtxGetOwnCertificateInternal, but selects the certificate by position.
		/// index is passed straight to the native call, and any code other than EU_ERROR_NONE is
		/// handed back unchanged.
		/// </summary>
		private static int CtxEnumOwnCertificatesInternal( IntPtr privateKeyContext, int index,
			out EU_CERT_INFO_EX info, out byte[] certificate )
		{
			EUMarshal infoPtr = null;
			EUMarshal certificatePtr = null;
			info = new EU_CERT_INFO_EX();
			certificate = null;
			try
			{
				infoPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				Marshal.WriteIntPtr( infoPtr.DataPtr, IntPtr.Zero );

				certificatePtr = new EUMarshal( true, privateKeyContext );
				int returnValue = (int)EUCtxEnumOwnCertificates( privateKeyContext, (IntPtr)index,
					infoPtr.DataPtr, certificatePtr.DataPtr, certificatePtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				info = new EU_CERT_INFO_EX( infoPtr.GetPointerData( true ) );
				certificate = certificatePtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertInfoInternalEx( infoPtr, privateKeyContext );
				if( certificatePtr != null )
					certificatePtr.FreeData();
			}
		}

		/// <summary>
		/// Reads the key type, key usage and key identifier strings of the private key at index.
		/// The native call reports the identifier count separately, and the method cross-checks
		/// that count against the strings actually decoded.
		/// </summary>
		private static int CtxEnumPrivateKeyInfoInternal( IntPtr privateKeyContext, int index, out EU_PRIVATE_KEY_INFO info )
		{
			EUMarshal infoPtr = null;
			info = new EU_PRIVATE_KEY_INFO();
			try
			{
				// Three int-sized cells receive the native outputs by address.
				EUMarshal keyTypePtr = new EUMarshal( EUMarshal.INT_SIZE );
				EUMarshal keyUsagePtr = new EUMarshal( EUMarshal.INT_SIZE );
				EUMarshal iDsSizePtr = new EUMarshal( EUMarshal.INT_SIZE );
				infoPtr = new EUMarshal( false, privateKeyContext );
				int returnValue = (int)EUCtxEnumPrivateKeyInfo( privateKeyContext, (IntPtr)index,
					keyTypePtr.DataPtr, keyUsagePtr.DataPtr, iDsSizePtr.DataPtr, infoPtr.DataPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				string[] iDs = infoPtr.GetStringsData( true );
				// Example: if the native count says 3 but the buffer decodes into 2 strings, the
				// method returns 2 and info keeps its default value.
				if( iDs.Length != iDsSizePtr.GetIntData( true ) )
					return 2;
				// Only reached when both counts agree, so info is filled with an identifier list
				// of the reported length.
				info = new EU_PRIVATE_KEY_INFO( keyTypePtr.GetIntData( true ),
					keyUsagePtr.GetIntData( true ), iDs );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( infoPtr != null )
					infoPtr.FreeData();
			}
		}

		/// <summary>
		/// Exports the key identified by keyID from the context as a password-protected container
		/// and returns its bytes; container stays null on any failure.
		/// </summary>
		private static int CtxExportPrivateKeyContainerInternal( IntPtr privateKeyContext,
			string password, string keyID, out byte[] container )
		{
			EUMarshal containerPtr = null;
			container = null;
			try
			{
				EUMarshal passwordPtr = new EUMarshal( password, true );
				EUMarshal keyIDPtr = new EUMarshal( keyID, true );
				containerPtr = new EUMarshal( true, privateKeyContext );
				int returnValue = (int)EUCtxExportPrivateKeyContainer( privateKeyContext, passwordPtr.DataPtr,
					keyIDPtr.DataPtr, containerPtr.DataPtr, containerPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				container = containerPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( containerPtr != null )
					containerPtr.FreeData();
			}
		}

		/// <summary>
		/// Exports the context's keys as a PFX container. trustedKeyIDs and keyIDs are parallel
		/// arrays: entry i of trustedKeyIDs flags entry i of keyIDs, and their shared length goes
		/// to the native call as the count.
		/// </summary>
		private static int CtxExportPrivateKeyPFXContainerInternal( IntPtr privateKeyContext, string password,
			bool exportCerts, bool[] trustedKeyIDs, string[] keyIDs, out byte[] container )
		{
			EUMarshal containerPtr = null;
			container = null;
			// Checked before any marshalling, so a mismatch returns 2 with container still null.
			// Example: 2 flags for 3 key IDs returns 2 without calling native code.
			if( trustedKeyIDs.Length != keyIDs.Length )
				return 2;
			try
			{
				EUMarshal passwordPtr = new EUMarshal( password, true );
				EUMarshal trustedKeyIDsPtr = new EUMarshal( trustedKeyIDs );
				EUMarshal keyIDsPtr = new EUMarshal( keyIDs );
				containerPtr = new EUMarshal( true, privateKeyContext );
				// The bool exportCerts is passed as 1 or 0, and keyIDs.Length as the pair count;
				// with 3 IDs and 3 flags the count is 3.
				int returnValue = (int)EUCtxExportPrivateKeyPFXContainer( privateKeyContext, passwordPtr.DataPtr,
					exportCerts ? 1 : 0, (IntPtr)keyIDs.Length, trustedKeyIDsPtr.DataPtr, keyIDsPtr.DataPtr,
					containerPtr.DataPtr, containerPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				container = containerPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( containerPtr != null )
					containerPtr.FreeData();
			}
		}

		/// <summary>
		/// File variant of CtxExportPrivateKeyContainerInternal: the native call writes the
		/// container to fileName itself, so there is no output buffer to read or free.
		/// </summary>
		private static int CtxExportPrivateKeyContainerFileInternal( IntPtr privateKeyContext,
			string password, string keyID, string fileName )
		{
			try
			{
				EUMarshal passwordPtr = new EUMarshal( password, true );
				EUMarshal keyIDPtr = new EUMarshal( keyID, true );
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				int returnValue = (int)EUCtxExportPrivateKeyContainerFile( privateKeyContext, passwordPtr.DataPtr,
					keyIDPtr.DataPtr, fileNamePtr.DataPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// File variant of the PFX export, with the same parallel-array rule and the same early
		/// return of 2 on mismatched lengths.
		/// </summary>
		private static int CtxExportPrivateKeyPFXContainerFileInternal( IntPtr privateKeyContext, string password,
			bool exportCerts, bool[] trustedKeyIDs, string[] keyIDs, string fileName )
		{
			if( trustedKeyIDs.Length != keyIDs.Length )
				return 2;
			try
			{
				EUMarshal passwordPtr = new EUMarshal( password, true );
				EUMarshal trustedKeyIDsPtr = new EUMarshal( trustedKeyIDs );
				EUMarshal keyIDsPtr = new EUMarshal( keyIDs );
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				int returnValue = (int)EUCtxExportPrivateKeyPFXContainerFile( privateKeyContext, passwordPtr.DataPtr,
					exportCerts ? 1 : 0, (IntPtr)keyIDs.Length, trustedKeyIDsPtr.DataPtr, keyIDsPtr.DataPtr,
					fileNamePtr.DataPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Looks up the certificate for keyID inside the key context, using the same pointer-cell
		/// handling and FreeCertInfoInternalEx cleanup as CtxGetOwnCertificateInternal.
		/// </summary>
		private static int CtxGetCertificateFromPrivateKeyInternal( IntPtr privateKeyContext, string keyID,
			out EU_CERT_INFO_EX info, out byte[] certificate )
		{
			EUMarshal infoPtr = null;
			EUMarshal certificatePtr = null;
			info = new EU_CERT_INFO_EX();
			certificate = null;
			try
			{
				EUMarshal keyIDPtr = new EUMarshal( keyID, true );
				infoPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				Marshal.WriteIntPtr( infoPtr.DataPtr, IntPtr.Zero );

				certificatePtr = new EUMarshal( true, privateKeyContext );
				int returnValue = (int)EUCtxGetCertificateFromPrivateKey( privateKeyContext, keyIDPtr.DataPtr, infoPtr.DataPtr,
					certificatePtr.DataPtr, certificatePtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				info = new EU_CERT_INFO_EX( infoPtr.GetPointerData( true ) );
				certificate = certificatePtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				FreeCertInfoInternalEx( infoPtr, privateKeyContext );
				if( certificatePtr != null )
					certificatePtr.FreeData();
			}
		}

		/// <summary>
		/// Passes requestType and revocationReason to the native status change for the own
		/// certificates. Nothing is marshalled, and any exception, whatever its type, returns
		/// EU_ERROR_UNKNOWN.
		/// </summary>
		private static int ChangeOwnCertificatesStatusInternal( int requestType, int revocationReason )
		{
			try
			{
				int returnValue = (int)EUChangeOwnCertificatesStatus( (IntPtr)requestType,
					(IntPtr)revocationReason );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Context form of ChangeOwnCertificatesStatusInternal, applying the change to the
		/// certificates of privateKeyContext.
		/// </summary>
		private static int CtxChangeOwnCertificatesStatusInternal( IntPtr privateKeyContext,
			int requestType, int revocationReason )
		{
			try
			{
				int returnValue = (int)EUCtxChangeOwnCertificatesStatus( privateKeyContext,
					(IntPtr)requestType, (IntPtr)revocationReason );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Hashes one block of data in a single call. Both forms are chosen by which arguments are
		/// non-null: a non-null dataString wins over dataBinary, and a non-null hashString wins
		/// over hashBinary, so passing both hash refs fills only hashString.
		/// </summary>
		private static int HashDataInternal( string dataString, byte[] dataBinary,
			ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			EUMarshal dataPtr = null;
			try
			{
				// Empty EUMarshal placeholders are created first so every pointer argument exists
				// even when its branch below is not taken. The unused output form is still passed
				// to the native call but is never read back.
				dataPtr = new EUMarshal();
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );
				// The caller's ref value only selects which output to produce, and its content is
				// replaced. If both hash refs are null, neither output buffer is allocated and
				// nothing is written back.
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );
				
				int returnValue = (int)EUHashData( dataPtr.DataPtr, dataPtr.DataLength,
					hashStringPtr.DataPtr, hashBinaryPtr.DataPtr, hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				// All three buffers, including any placeholders left in place, are freed on
				// success and on failure alike.
				if( dataPtr != null )
					dataPtr.FreeData();
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
			}
		}

		/// <summary>
		/// Feeds another chunk into the hash state the native library keeps between calls. There is
		/// no context argument, so the chunk joins whatever sequence that state holds; dataString
		/// again takes precedence over dataBinary.
		/// </summary>
		private static int HashDataContinueInternal( string dataString, byte[] dataBinary )
		{
			try
			{
				EUMarshal dataPtr = new EUMarshal();
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );

				int returnValue = (int)EUHashDataContinue( dataPtr.DataPtr, dataPtr.DataLength );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Finishes the native-held hash sequence and returns the digest in the form selected by
		/// the same non-null rule as HashDataInternal.
		/// </summary>
		private static int HashDataEndInternal( ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			try
			{
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );

				int returnValue = (int)EUHashDataEnd( hashStringPtr.DataPtr, hashBinaryPtr.DataPtr, hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
			}
		}

		/// <summary>
		/// Hashes the file at fileName in one call; output form selection and buffer cleanup match
		/// HashDataInternal.
		/// </summary>
		private static int HashFileInternal( string fileName, ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			try
			{
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );

				int returnValue = (int)EUHashFile( fileNamePtr.DataPtr, hashStringPtr.DataPtr, hashBinaryPtr.DataPtr, hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
			}
		}

		/// <summary>
		/// Like HashDataInternal, but also passes the certificate bytes and their length to the
		/// native call.
		/// </summary>
		private static int HashDataWithParamsInternal( byte[] certificate, string dataString,
			byte[] dataBinary, ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			try
			{
				EUMarshal certificatePtr = new EUMarshal( certificate );
				EUMarshal dataPtr = new EUMarshal();
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );

				int returnValue = (int)EUHashDataWithParams( certificatePtr.DataPtr, certificatePtr.DataLength,
					dataPtr.DataPtr, dataPtr.DataLength, hashStringPtr.DataPtr, hashBinaryPtr.DataPtr,
					hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
			}
		}

		/// <summary>
		/// Starts a native-held hash sequence with the certificate. Later chunks go through
		/// HashDataContinueInternal, and the digest comes from HashDataEndInternal.
		/// </summary>
		private static int HashDataBeginWithParamsInternal( byte[] certificate )
		{
			try
			{
				EUMarshal certificatePtr = new EUMarshal( certificate );
				int returnValue = (int)EUHashDataBeginWithParams( certificatePtr.DataPtr, certificatePtr.DataLength );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		private static int HashFileWithParamsInternal( byte[] certificate, string fileName,
			ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			try
			{
				EUMarshal certificatePtr = new EUMarshal( certificate );
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );

				int returnValue = (int)EUHashFileWithParams( certificatePtr.DataPtr,
					certificatePtr.DataLength, fileNamePtr.DataPtr, hashStringPtr.DataPtr,
					hashBinaryPtr.DataPtr, hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
			}
		}

		/// <summary>
		/// Starts a hash sequence whose state is returned as context, so the caller holds the
		/// handle instead of the library; on failure context stays IntPtr.Zero.
		/// </summary>
		private static int HashDataBeginWithParamsCtxInternal( byte[] certificate, out IntPtr context )
		{
			context = IntPtr.Zero;
			try
			{
				EUMarshal certificatePtr = new EUMarshal( certificate );
				// Pointer-sized cell into which the native call writes the new context handle; it
				// is read back only after success.
				EUMarshal contextPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				int returnValue = (int)EUHashDataBeginWithParamsCtx( certificatePtr.DataPtr,
					certificatePtr.DataLength, contextPtr.DataPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				context = contextPtr.GetPointerData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Adds a chunk to the hash sequence in context. The handle is passed by address, which
		/// lets the native call write a handle into the cell.
		/// </summary>
		private static int HashDataContinueCtx( ref IntPtr context, byte[] dataBinary,
			string dataString )
		{
			try
			{
				EUMarshal dataPtr = new EUMarshal();
				EUMarshal contextPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );

				// The caller's current handle is copied into the cell before the call, so the
				// native code sees the existing sequence.
				Marshal.WriteIntPtr( contextPtr.DataPtr, context );

				int returnValue = (int)EUHashDataContinueCtx( contextPtr.DataPtr, dataPtr.DataPtr,
					dataPtr.DataLength );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				// The cell is read back only when the caller started with IntPtr.Zero; a caller
				// holding a non-zero handle keeps its own value. Example: a caller whose context
				// is zero before the call receives the handle the native call stored in the cell.
				if( context == IntPtr.Zero )
				{
					context = contextPtr.GetPointerData( true );
				}
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Finishes the sequence in context and returns the digest using the non-null output rule
		/// of HashDataInternal.
		/// </summary>
		private static int HashDataEndCtxInternal( IntPtr context,
			ref string hashString, ref byte[] hashBinary )
		{
			EUMarshal hashStringPtr = null;
			EUMarshal hashBinaryPtr = null;
			try
			{
				hashStringPtr = new EUMarshal();
				hashBinaryPtr = new EUMarshal();
				if( hashString != null )
					hashStringPtr = new EUMarshal( false );
				else if( hashBinary != null )
					hashBinaryPtr = new EUMarshal( true );

				int returnValue = (int)EUHashDataEndCtx( context, hashStringPtr.DataPtr,
					hashBinaryPtr.DataPtr, hashBinaryPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				if( hashString != null )
					hashString = hashStringPtr.GetStringData( true, true );
				else if( hashBinary != null )
					hashBinary = hashBinaryPtr.GetBinaryData( true );

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashBinaryPtr != null )
					hashBinaryPtr.FreeData();
				if( hashStringPtr != null )
					hashStringPtr.FreeData();
			}
		}

		/// <summary>
		/// Hashes data with an explicit algorithm under a library context. certificate is optional;
		/// when it is null, the empty placeholder's pointer and length are passed instead. The
		/// digest is always returned as bytes.
		/// </summary>
		private static int CtxHashDataInternal( IntPtr context, int hashAlgo, byte[] certificate,
			string dataString, byte[] dataBinary, out byte[] hash )
		{
			EUMarshal hashPtr = null;
			hash = null;
			try
			{
				EUMarshal certificatePtr = new EUMarshal();
				EUMarshal dataPtr = new EUMarshal();
				hashPtr = new EUMarshal( true, context );
				if( certificate != null )
					certificatePtr = new EUMarshal( certificate );
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );

				int returnValue = (int)EUCtxHashData( context, (IntPtr)hashAlgo,
					certificatePtr.DataPtr, certificatePtr.DataLength, dataPtr.DataPtr,
					dataPtr.DataLength, hashPtr.DataPtr, hashPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				hash = hashPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashPtr != null )
					hashPtr.FreeData();
			}
		}

		/// <summary>
		/// File form of CtxHashDataInternal with the same optional-certificate handling; hash stays
		/// null on failure.
		/// </summary>
		private static int CtxHashFileInternal( IntPtr context, int hashAlgo, byte[] certificate,
			string fileName, out byte[] hash )
		{
			EUMarshal hashPtr = null;
			hash = null;
			try
			{
				EUMarshal certificatePtr = new EUMarshal();
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				if( certificate != null )
					certificatePtr = new EUMarshal( certificate );
				hashPtr = new EUMarshal( true, context );

				int returnValue = (int)EUCtxHashFile( context, (IntPtr)hashAlgo,
					certificatePtr.DataPtr, certificatePtr.DataLength, fileNamePtr.DataPtr,
					hashPtr.DataPtr, hashPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				hash = hashPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashPtr != null )
					hashPtr.FreeData();
			}
		}

		/// <summary>
		/// Opens a hash context under context for hashAlgo. The returned hashContext is what
		/// CtxHashDataContinueInternal and CtxHashDataEndInternal take, and CtxFreeHashInternal
		/// releases it.
		/// </summary>
		private static int CtxHashDataBeginInternal( IntPtr context, int hashAlgo,
			byte[] certificate, out IntPtr hashContext )
		{
			hashContext = IntPtr.Zero;
			try
			{
				EUMarshal certificatePtr = new EUMarshal();
				EUMarshal hashContextPtr = new EUMarshal( Marshal.SizeOf( typeof( IntPtr ) ) );
				if( certificate != null )
					certificatePtr = new EUMarshal( certificate );

				int returnValue = (int)EUCtxHashDataBegin( context, (IntPtr)hashAlgo,
					certificatePtr.DataPtr, certificatePtr.DataLength,
					hashContextPtr.DataPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;
				hashContext = hashContextPtr.GetPointerData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Adds a chunk to hashContext. A null dataString with a non-null dataBinary uses the
		/// bytes, and when both are null the empty placeholder is passed.
		/// </summary>
		private static int CtxHashDataContinueInternal( IntPtr hashContext, string dataString,
			byte[] dataBinary )
		{
			try
			{
				EUMarshal dataPtr = new EUMarshal();
				if( dataString != null )
					dataPtr = new EUMarshal( dataString, false );
				else if( dataBinary != null )
					dataPtr = new EUMarshal( dataBinary );

				int returnValue = (int)EUCtxHashDataContinue( hashContext, dataPtr.DataPtr,
					dataPtr.DataLength );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Produces the digest bytes for hashContext; the output buffer is created with hashContext
		/// rather than with a key context.
		/// </summary>
		private static int CtxHashDataEndInternal( IntPtr hashContext, out byte[] hash )
		{
			EUMarshal hashPtr = null;
			hash = null;
			try
			{
				hashPtr = new EUMarshal( true, hashContext );
				int returnValue = (int)EUCtxHashDataEnd( hashContext, hashPtr.DataPtr,
					hashPtr.BinaryDataLengthPtr );
				if( returnValue != EU_ERROR_NONE )
					return returnValue;

				hash = hashPtr.GetBinaryData( true );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
			finally
			{
				if( hashPtr != null )
					hashPtr.FreeData();
			}
		}

		/// <summary>
		/// Releases hashContext. The native call returns no code, so success is reported unless an
		/// exception is thrown.
		/// </summary>
		private static int CtxFreeHashInternal( IntPtr hashContext )
		{
			try
			{
				EUCtxFreeHash( hashContext );
				return EU_ERROR_NONE;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Displays a sign info structure. An unfilled one is skipped and still reports
		/// EU_ERROR_NONE.
		/// </summary>
		private static int ShowSignInfoInternal( EU_SIGN_INFO signInfo )
		{
			try
			{
				if( !signInfo.filled )
					return EU_ERROR_NONE;
				EUShowSignInfo( signInfo.intSignInfo );
				return EU_ERROR_NONE;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Releases a native sign info through the context-aware free when context is non-zero,
		/// otherwise through the global one, then frees the marshal buffer. A zero DataPtr means
		/// there is nothing to free. All exceptions are swallowed, so callers get no indication of
		/// failure.
		/// </summary>
		private static void FreeSignInfoInternal( EUMarshal signInfoPtr, IntPtr context = default(IntPtr) )
		{
			try
			{
				if( signInfoPtr.DataPtr == IntPtr.Zero )
					return;

				if( context != IntPtr.Zero )
					EUCtxFreeSignInfo( context, signInfoPtr.DataPtr );
				else
					EUFreeSignInfo( signInfoPtr.DataPtr );
				signInfoPtr.FreeData();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Frees the sign info held by signInfo and resets its fields, so a second call finds
		/// filled false and returns EU_ERROR_NONE without freeing twice.
		/// </summary>
		private static int FreeSignInfoInternal( ref EU_SIGN_INFO signInfo, IntPtr context = default(IntPtr) )
		{
			try
			{
				if( !signInfo.filled || signInfo.intSignInfo == IntPtr.Zero )
					return EU_ERROR_NONE;

				FreeSignInfoInternal( signInfo.signInfoPtr, context );
				// Clearing all three fields keeps the struct from holding pointers to memory that
				// was just released.
				signInfo.filled = false;
				signInfo.intSignInfo = IntPtr.Zero;
				signInfo.signInfoPtr = null;

				return EU_ERROR_NONE;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// Asks the native layer whether data is signed data, and a non-zero native result means
		/// true. The native result is the answer, not an error code, so the method returns
		/// EU_ERROR_NONE whenever no exception occurs.
		/// </summary>
		private static int IsSignedDataInternal( byte[] data, out bool isSigned )
		{
			isSigned = false;
			try
			{
				EUMarshal dataPtr = new EUMarshal( data );
				isSigned = ( EUIsSignedData( dataPtr.DataPtr, dataPtr.DataLength ) != 0 );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}

		/// <summary>
		/// File form of IsSignedDataInternal: isSigned is true for a non-zero native result and
		/// stays false if marshalling the name throws.
		/// </summary>
		private static int IsSignedFileInternal( string fileName, out bool isSigned )
		{
			isSigned = false;
			try
			{
				EUMarshal fileNamePtr = new EUMarshal( fileName, true );
				isSigned = ( EUIsSignedFile( fileNamePtr.DataPtr ) != 0 );
				return EU_ERROR_NONE;
			}
			catch( EUSignCPException ex )
			{
				return ex.errorCode;
			}
			catch
			{
				return EU_ERROR_UNKNOWN;
			}
		}
	}
}
