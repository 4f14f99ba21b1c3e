/*
 * Wraps native signing and verification calls behind static methods that return an integer error
 * code instead of throwing. Each method follows the same path. Managed inputs are wrapped in
 * EUMarshal objects, and a string form and a binary form of one input go to the native function as
 * separate pointers. The native function runs, and on success the outputs are copied back out of
 * their EUMarshal buffers. An EUSignCPException becomes its errorCode, and any other exception
 * becomes EU_ERROR_UNKNOWN. Verification methods allocate a sign-info block that either passes
 * into the returned EU_SIGN_INFO or is released through FreeSignInfoInternal in a finally block.
 */
using System;
using System.Runtime.InteropServices;
namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        #region signing functions implementations
        /// <summary>
        /// Signs an already computed hash, taken from hashString when it is non-null and otherwise
        /// from hashBinary. The caller picks the output format by passing a non-null value in
        /// signString or signBinary. That value only selects the format and is overwritten with the
        /// result on success. If both are null, the native call still runs and only the error code
        /// comes back.
        /// </summary>
        static private int SignHashInternal(
                string hashString,
                byte[] hashBinary,
                ref string signString,
                ref byte[] signBinary)
        {
            // Declared outside the try block so the finally block can release whichever output
            // wrappers were created, including when the native call fails or marshalling throws.
            IEUSignCP.EUMarshal hash = null,
                                sign = null;

            try
            {
                int                 errorCode;

                // Default-constructed wrappers stand in for whichever hash form is not supplied,
                // so both hash arguments of the native call come from an existing object.
                IEUSignCP.EUMarshal inHash = new IEUSignCP.EUMarshal(),
                                    inBinaryHash = new IEUSignCP.EUMarshal();

                // Both output wrappers start as defaults and at most one is replaced below, so
                // neither is null when the native call reads its pointers or when finally frees
                // them.
                sign = new IEUSignCP.EUMarshal();
                hash = new IEUSignCP.EUMarshal();

                // The string form wins: when both hashString and hashBinary are set, the bytes are
                // ignored.
                if (hashString != null)
                {
                    inHash = new IEUSignCP.EUMarshal(hashString, true);
                }
                else if (hashBinary != null)
                {
                    inBinaryHash = new IEUSignCP.EUMarshal(hashBinary);
                }

                // signString is checked before signBinary, so a caller passing both gets only the
                // string result. String output goes to sign; binary output goes to the wrapper
                // named hash, whose length pointer receives the byte count.
                if (signString != null)
                {
                    sign = new IEUSignCP.EUMarshal(
                                                false,
                                                IntPtr.Zero);
                }
                else if (signBinary != null)
                {
                    hash = new IEUSignCP.EUMarshal(
                                                true,
                                                IntPtr.Zero);
                }

                // The native call receives the string hash pointer, the binary hash pointer and
                // length, then a string output slot and a binary output slot with its length
                // pointer. Slots for the unused forms come from the default wrappers.
                errorCode = (int)EUSignHash(
                                //
                                // input hash can be in string or binary format
                                //
                                inHash.DataPtr,
                                inBinaryHash.DataPtr,
                                inBinaryHash.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                sign.DataPtr,
                                hash.DataPtr,
                                hash.BinaryDataLengthPtr);
                // On failure the ref parameters keep the values the caller passed in, so a
                // selector string or array is returned unchanged.
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signString != null)
                {
                    // The result must be copied here, because the finally block calls FreeData on
                    // sign before the method returns.
                    signString = sign.GetStringData(true, true);
                }
                else if (signBinary != null)
                {
                    signBinary = hash.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                // An EUSignCPException from any step, marshalling or the result copy included, is
                // turned into its own code.
                return exception.errorCode;
            }
            catch (Exception)
            {
                // Any other exception maps to EU_ERROR_UNKNOWN, so callers only ever see integer
                // codes from this method.
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Runs on every exit, including the early error return, so both output wrappers
                // are released whether or not a result was copied.
                if (sign != null)
                {
                    sign.FreeData();
                }
                if (hash != null)
                {
                    hash.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }
        
        /// <summary>
        /// Verifies a signature against a hash, each given as a string or as bytes with the string
        /// preferred, and returns the signer details in signInfo. signInfo is reset to an unfilled
        /// value with a zero intSignInfo before anything can fail, so callers receive a defined
        /// struct on every error path.
        /// </summary>
        static private int VerifyHashInternal(
                string hashString,
                byte[] hashBinary,
                string signString,
                byte[] signBinary,
                out EU_SIGN_INFO    signInfo)
        {
            // Holds the native sign-info block. This is the one resource this method may hand to
            // the caller instead of freeing.
            IEUSignCP.EUMarshal sign = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inHash = new IEUSignCP.EUMarshal(),
                                    inBinaryHash = new IEUSignCP.EUMarshal(),
                                    inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                // Allocates EU_SIGN_INFO_SIZE bytes for the native call to fill with signer
                // details. The first 32-bit word is then set to zero, so the block holds a defined
                // leading value whether the native call fills it or the finally block frees it
                // after a failure.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                if (hashString != null)
                {
                    inHash = new IEUSignCP.EUMarshal(hashString, true);
                }
                else if (hashBinary != null)
                {
                    inBinaryHash = new IEUSignCP.EUMarshal(hashBinary);
                }

                // Unlike in the signing methods, the signature here is an input, so its string
                // form or binary form is wrapped as data rather than as an output slot.
                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // Hash and signature each pass as a string pointer plus a binary pointer and
                // length, followed by the sign-info buffer the native code writes into.
                errorCode = (int)EUVerifyHash(
                                //
                                // input hash can be in string or binary format
                                //
                                inHash.DataPtr,
                                inBinaryHash.DataPtr,
                                inBinaryHash.DataLength,
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                // On failure signInfo stays the unfilled default, and the finally block frees the
                // sign-info block.
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // Builds the managed view from the filled block. When it reports a pointer, sign
                // is cleared so the finally block does not free memory now owned by signInfo;
                // otherwise the block is freed there.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Freed through FreeSignInfoInternal rather than FreeData. This happens whenever
                // ownership was not transferred: on native errors, on exceptions, and when
                // signInfo kept no pointer.
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Works like VerifyHashInternal, but checks the signature at signIndex as of a given time,
        /// and passes the offline and noCRL flags through as 1 or 0. onTimeString is optional. When
        /// it is null, no time is marshalled and the default wrapper is passed in its place.
        /// </summary>
        static private int VerifyHashOnTimeExInternal(
                string hashString,
                byte[] hashBinary,
                int signIndex,
                string signString,
                byte[] signBinary,
                string onTimeString,
                bool offline,
                bool noCRL,
                out EU_SIGN_INFO signInfo)
        {
            // Holds the parsed time so it can be wrapped once the try block starts.
            IEUSignCP.SYSTEMTIME onTime = new IEUSignCP.SYSTEMTIME();
            IEUSignCP.EUMarshal sign = null;
            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;

            // The time is parsed before any allocation, so a malformed time returns 2 without
            // touching native memory; signInfo has already been reset.
            if (onTimeString != null &&
                !IEUSignCP.EUMarshal.StringToSystemTime(onTimeString, out onTime))
            {
                return 2;
            }
            try
            {
                int                 errorCode;
                IEUSignCP.EUMarshal inHash = new IEUSignCP.EUMarshal(),
                                    inBinaryHash = new IEUSignCP.EUMarshal(),
                                    inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal(),
                                    inOnTime = new IEUSignCP.EUMarshal();

                // Allocates the sign-info block and zeroes its first word, as in
                // VerifyHashInternal, before any inputs are wrapped.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                if (hashString != null)
                {
                    inHash = new IEUSignCP.EUMarshal(hashString, true);
                }
                else if (hashBinary != null)
                {
                    inBinaryHash = new IEUSignCP.EUMarshal(hashBinary);
                }

                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // The time is wrapped only when it was supplied. onTime is valid here because a
                // failed parse has already returned.
                if (onTimeString != null)
                {
                    inOnTime = new IEUSignCP.EUMarshal(onTime);
                }

                // new IntPtr(signIndex) widens the index to pointer size for the native signature.
                // The booleans become integers: for example, offline true and noCRL false pass 1
                // and 0.
                errorCode = (int)EUVerifyHashOnTimeEx(
                                //
                                // input hash can be in string or binary format
                                //
                                inHash.DataPtr,
                                inBinaryHash.DataPtr,
                                inBinaryHash.DataLength,
                                new IntPtr(signIndex),
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                inOnTime.DataPtr,
                                offline ? 1 : 0,
                                noCRL ? 1 : 0,
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // The same hand-over rule applies: a non-null signInfoPtr means signInfo now owns
                // the block and the finally block skips it.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Signs raw data rather than a hash and returns the signature as a string or as bytes,
        /// chosen by which ref parameter is non-null. The data uses one wrapper, so a string and a
        /// byte array share a single pointer-and-length pair in the native call.
        /// </summary>
        static private int RawSignDataInternal(
                string dataString,
                byte[] dataBinary,
                ref string signString,
                ref byte[] signBinary)
        {
            // All three wrappers are tracked here so the finally block frees each one, the input
            // data included.
            IEUSignCP.EUMarshal data = null,
                                sign = null,
                                hash = null;

            try
            {
                int                 errorCode;

                // Defaults ensure every pointer argument comes from an existing wrapper, even when
                // neither data form is given.
                data = new IEUSignCP.EUMarshal();
                sign = new IEUSignCP.EUMarshal();
                hash = new IEUSignCP.EUMarshal();

                if (dataString != null)
                {
                    // Data strings are wrapped with the false flag, whereas hash, signature and
                    // file-name strings in this class use true.
                    data = new IEUSignCP.EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    data = new IEUSignCP.EUMarshal(dataBinary);
                }

                // As in SignHashInternal, a non-null signString selects string output through
                // sign; otherwise a non-null signBinary selects binary output through the wrapper
                // named hash.
                if (signString != null)
                {
                    sign = new IEUSignCP.EUMarshal(
                                                false,
                                                IntPtr.Zero);
                }
                else if (signBinary != null)
                {
                    hash = new IEUSignCP.EUMarshal(
                                                true,
                                                IntPtr.Zero);
                }

                // Only one data pair is passed, followed by the string output slot and the binary
                // output slot with its length pointer.
                errorCode = (int)EURawSignData(
                                //
                                // input data can be in string or binary format
                                //
                                data.DataPtr,
                                data.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                sign.DataPtr,
                                hash.DataPtr,
                                hash.BinaryDataLengthPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signString != null)
                {
                    // The result is copied before finally frees the output wrappers.
                    signString = sign.GetStringData(true, true);
                }
                else if (signBinary != null)
                {
                    signBinary = hash.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Releases the data wrapper and both output wrappers on every exit path.
                if (data != null)
                {
                    data.FreeData();
                }
                if (sign != null)
                {
                    sign.FreeData();
                }
                if (hash != null)
                {
                    hash.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Verifies a signature over raw data and returns the signer details. Data uses the single
        /// pointer-and-length pair from RawSignDataInternal, while the signature keeps separate
        /// string and binary slots. signInfo is reset first, so every error path returns an
        /// unfilled struct.
        /// </summary>
        static private int RawVerifyDataInternal(
                string dataString,
                byte[] dataBinary,
                string signString,
                byte[] signBinary,
                out EU_SIGN_INFO signInfo)
        {
            IEUSignCP.EUMarshal sign = null,
                                data = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;

            try
            {
                // data is assigned inside try before the sign-info block, so the finally block can
                // free it even if later setup throws.
                data = new IEUSignCP.EUMarshal();

                int                 errorCode;

                IEUSignCP.EUMarshal inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                // Sign-info block sized and zeroed in its first word exactly as in the other
                // verify methods.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                if (dataString != null)
                {
                    data = new IEUSignCP.EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    data = new IEUSignCP.EUMarshal(dataBinary);
                }

                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // Arguments are the data pair, the signature as string pointer plus binary pointer
                // and length, and the sign-info buffer.
                errorCode = (int)EURawVerifyData(
                                //
                                // input data can be in string or binary format
                                //
                                data.DataPtr,
                                data.DataLength,
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // signInfo takes the block when it reports a pointer; clearing sign keeps the
                // finally block from freeing it.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Data is freed in every case, while the sign-info block is freed only when it was
                // not handed to signInfo.
                if (data != null)
                {
                    data.FreeData();
                }
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Works like RawVerifyDataInternal, but the caller supplies the signer certificate as
        /// bytes, and it is passed first to the native call. certBinary is wrapped without a null
        /// check and has no string form.
        /// </summary>
        static private int RawVerifyDataExInternal(
                byte[]              certBinary,
                string              dataString,
                byte[]              dataBinary,
                string              signString,
                byte[]              signBinary,
                out EU_SIGN_INFO    signInfo)
        {
            IEUSignCP.EUMarshal data = null,
                                sign = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;

            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inCertificate = new IEUSignCP.EUMarshal();

                // data is created before the sign-info block so the finally block always has a
                // wrapper to free.
                data = new IEUSignCP.EUMarshal();

                IEUSignCP.EUMarshal inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                inCertificate = new IEUSignCP.EUMarshal(certBinary);

                if (dataString != null)
                {
                    data = new IEUSignCP.EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    data = new IEUSignCP.EUMarshal(dataBinary);
                }

                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // The certificate pointer and length lead the argument list, followed by the data
                // pair, the signature slots and the sign-info buffer.
                errorCode = (int)EURawVerifyDataEx(
                                //
                                // input certificate(need)
                                //
                                inCertificate.DataPtr,
                                inCertificate.DataLength,
                                //
                                // input data can be in string or binary format
                                //
                                data.DataPtr,
                                data.DataLength,
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // On success the block is handed to signInfo when it reports a pointer and is
                // otherwise freed in finally.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Releases the data wrapper and, unless ownership moved to signInfo, the sign-info
                // block.
                if (data != null)
                {
                    data.FreeData();
                }
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Raw counterpart of SignHashInternal. It marshals a string-or-bytes hash and selects the
        /// output format in the same way, but calls EURawSignHash.
        /// </summary>
        static private int RawSignHashInternal(
                string hashString,
                byte[] hashBinary,
                ref string signString,
                ref byte[] signBinary)
        {
            IEUSignCP.EUMarshal hash = null,
                                sign = null;

            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inHash = new IEUSignCP.EUMarshal(),
                                    inBinaryHash = new IEUSignCP.EUMarshal();

                sign = new IEUSignCP.EUMarshal();
                hash = new IEUSignCP.EUMarshal();

                if (hashString != null)
                {
                    inHash = new IEUSignCP.EUMarshal(hashString, true);
                }
                else if (hashBinary != null)
                {
                    inBinaryHash = new IEUSignCP.EUMarshal(hashBinary);
                }

                // Output selection: signString is checked first, so passing both gives only a
                // string result.
                if (signString != null)
                {
                    sign = new IEUSignCP.EUMarshal(
                                                false,
                                                IntPtr.Zero);
                }
                else if(signBinary != null)
                {
                    hash = new IEUSignCP.EUMarshal(
                                                true,
                                                IntPtr.Zero);
                }

                // Argument order matches EUSignHash: hash slots first, then string and binary
                // output slots.
                errorCode = (int)EURawSignHash(
                                //
                                // input hash can be in string or binary format
                                //
                                inHash.DataPtr,
                                inBinaryHash.DataPtr,
                                inBinaryHash.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                sign.DataPtr,
                                hash.DataPtr,
                                hash.BinaryDataLengthPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signString != null)
                {
                    // The result is copied before finally releases sign and hash.
                    signString = sign.GetStringData(true, true);
                }
                else if (signBinary != null)
                {
                    signBinary = hash.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    sign.FreeData();
                }
                if (hash != null)
                {
                    hash.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Raw counterpart of VerifyHashInternal with the same inputs, output and sign-info
        /// ownership rules. Unlike the other methods here, it is declared public.
        /// </summary>
        static public int RawVerifyHashInternal(
                string              hashString,
                byte[]              hashBinary,
                string              signString,
                byte[]              signBinary,
                out EU_SIGN_INFO    signInfo)
        {
            IEUSignCP.EUMarshal sign = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inHash = new IEUSignCP.EUMarshal(),
                                    inBinaryHash = new IEUSignCP.EUMarshal(),
                                    inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                // Sign-info block allocated and its first word zeroed before any inputs are
                // wrapped.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                if (hashString != null)
                {
                    inHash = new IEUSignCP.EUMarshal(hashString, true);
                }
                else if (hashBinary != null)
                {
                    inBinaryHash = new IEUSignCP.EUMarshal(hashBinary);
                }

                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // Hash slots, signature slots, then the sign-info buffer, in the order used by
                // VerifyHashInternal.
                errorCode = (int)EURawVerifyHash(
                                //
                                // input hash can be in string or binary format
                                //
                                inHash.DataPtr,
                                inBinaryHash.DataPtr,
                                inBinaryHash.DataLength,
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // The block passes to signInfo when it reports a pointer; otherwise finally frees
                // it with FreeSignInfoInternal.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Signs the file named fileName and has the native code write the result to
        /// fileNameWithSign. Both names are passed only as string pointers. There are no output
        /// buffers, so there is no finally block and the only result is the error code.
        /// </summary>
        static private int RawSignFileInternal(
                string fileName,
                string fileNameWithSign)
        {
            try
            {
                int                 errorCode;

                // The names are wrapped inside try so a marshalling failure is converted to a code
                // like any other error.
                IEUSignCP.EUMarshal inFileName = new IEUSignCP.EUMarshal(fileName, true),
                                    inFileNameWithSign = new IEUSignCP.EUMarshal(fileNameWithSign, true);

                errorCode = (int)EURawSignFile(inFileName.DataPtr,
                                                inFileNameWithSign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Verifies a file signature and returns the signer details, using the same sign-info
        /// ownership scheme as the other verify methods. The wrapper named inFileName holds
        /// fileNameWithSign and inFileNameWithSign holds fileName, so the native call receives
        /// fileNameWithSign first and fileName second.
        /// </summary>
        static private int RawVerifyFileInternal(
                string              fileNameWithSign,
                string              fileName,
                out EU_SIGN_INFO    signInfo)
        {
            IEUSignCP.EUMarshal sign = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inFileName = new IEUSignCP.EUMarshal(fileNameWithSign, true),
                                    inFileNameWithSign = new IEUSignCP.EUMarshal(fileName, true);

                // The sign-info block is allocated after both names are wrapped, and its first
                // word is zeroed before the native call.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                errorCode = (int)EURawVerifyFile(
                                inFileName.DataPtr,
                                inFileNameWithSign.DataPtr,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // signInfo takes the block when it reports a pointer; otherwise finally frees it.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Asks the native code whether a signature, given as a string or as bytes with the string
        /// preferred, is already present, and returns the answer in isAlreadySigned. The flag is
        /// preset to false, so it stays false on any error.
        /// </summary>
        static private int IsAlreadySignedInternal(
                string signString,
                byte[] signBinary,
                out bool isAlreadySigned)
        {
            isAlreadySigned = false;
            try
            {
                int                 errorCode;

                // outIsAlreadySigned is an INT_SIZE buffer the native call writes an integer flag
                // into.
                IEUSignCP.EUMarshal inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal(),
                                    outIsAlreadySigned = new IEUSignCP.EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // The signature goes in as a string pointer plus a binary pointer and length,
                // followed by the result buffer.
                errorCode = (int)EUIsAlreadySigned(
                                //
                                // input sign can be in string or binary format
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                outIsAlreadySigned.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
                // The flag is read back as a boolean only after the native call reports success.
                isAlreadySigned = outIsAlreadySigned.GetBoolData(true);
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// File variant of IsAlreadySignedInternal. It passes fileNameWithSign as a string pointer
        /// and converts the same INT_SIZE result buffer to a boolean, with the flag preset to false
        /// for error paths.
        /// </summary>
        static private int IsFileAlreadySignedInternal(
                string      fileNameWithSign,
                out bool    isAlreadySigned)
        {
            isAlreadySigned = false;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inFileNameWithSign = new IEUSignCP.EUMarshal(fileNameWithSign, true),
                                    outIsAlreadySigned = new IEUSignCP.EUMarshal(IEUSignCP.EUMarshal.INT_SIZE);

                // Only the file name and the result buffer reach the native call.
                errorCode = (int)EUIsFileAlreadySigned(inFileNameWithSign.DataPtr,
                                outIsAlreadySigned.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
                isAlreadySigned = outIsAlreadySigned.GetBoolData(true);
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Adds a new signature over the given data to an existing signature and returns the
        /// combined result as a string or as bytes, chosen by which ref parameter is non-null. Data
        /// is one pointer-and-length pair, as in RawSignDataInternal. The previous signature has
        /// string and binary slots, and the string form wins when both are set.
        /// </summary>
        static private int AppendSignInternal(
                string  dataString,
                byte[]  dataBinary,
                string  previousSignString,
                byte[]  previousSignBinary,
                ref string signString,
                ref byte[] signBinary)
        {
            // Only the output wrappers are tracked for release in finally.
            IEUSignCP.EUMarshal sign = null,
                                hash = null;

            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inData = new IEUSignCP.EUMarshal(),
                                    inPreviousSign = new IEUSignCP.EUMarshal(),
                                    inBinaryPreviousSign= new IEUSignCP.EUMarshal();

                // Default output wrappers keep both output arguments backed by objects until one
                // is replaced below.
                sign = new IEUSignCP.EUMarshal();
                hash = new IEUSignCP.EUMarshal();

                //
                // data to sign
                //
                if (dataString != null)
                {
                    // The data string uses the false flag, the same as other data strings in this
                    // class.
                    inData = new IEUSignCP.EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    inData = new IEUSignCP.EUMarshal(dataBinary);
                }
                //
                // previous sign
                //
                if (previousSignString != null)
                {
                    inPreviousSign = new IEUSignCP.EUMarshal(previousSignString, true);
                }
                else if (previousSignBinary != null)
                {
                    inBinaryPreviousSign = new IEUSignCP.EUMarshal(previousSignBinary);
                }
                //
                // output sign
                //
                if (signString != null)
                {
                    // String output goes to sign and binary output to the wrapper named hash, as
                    // in the signing methods; signString is checked first.
                    sign = new IEUSignCP.EUMarshal(
                                                    false,
                                                    IntPtr.Zero);
                }
                else if (signBinary != null)
                {
                    hash = new IEUSignCP.EUMarshal(
                                                true,
                                                IntPtr.Zero);
               }

                // Arguments are the data pair, the previous signature in string and binary slots,
                // then the string and binary output slots.
                errorCode = (int)EUAppendSign(
                                //
                                // data to sign
                                //
                                inData.DataPtr,
                                inData.DataLength,
                                //
                                // previous sign
                                //
                                inPreviousSign.DataPtr,
                                inBinaryPreviousSign.DataPtr,
                                inBinaryPreviousSign.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                sign.DataPtr,
                                hash.DataPtr,
                                hash.BinaryDataLengthPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signString != null)
                {
                    // The combined signature is copied out before finally frees sign and hash.
                    signString = sign.GetStringData(true, true);
                }
                else if (signBinary != null)
                {
                    signBinary = hash.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    sign.FreeData();
                }
                if (hash != null)
                {
                    hash.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Adds a signature to previously signed data given as a string or as bytes, passing
        /// appendCertificate as 1 or 0. The updated signed data comes back as a string through
        /// signedData or as bytes through the wrapper named certId. Which one is used depends on
        /// the non-null ref parameter, and signedDataString is checked first.
        /// </summary>
        static private int AppendSignInternalInternal(
                bool    appendCertificate,
                string  previousSignedDataString,
                byte[]  previousSignedDataBinary,
                ref string  signedDataString,
                ref byte[]  signedDataBinary)
        {
            IEUSignCP.EUMarshal signedData = null,
                                certId = null;

            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inPreviousSignedData = new IEUSignCP.EUMarshal(),
                                    inBinaryPreviousSignedData= new IEUSignCP.EUMarshal();

                // Both output wrappers start as defaults and at most one is replaced, so both
                // exist for the native call and for finally.
                signedData = new IEUSignCP.EUMarshal();
                certId = new IEUSignCP.EUMarshal();

                //
                // previous signed data
                //
                if (previousSignedDataString != null)
                {
                    inPreviousSignedData = new IEUSignCP.EUMarshal(previousSignedDataString, true);
                }
                else if (previousSignedDataBinary != null)
                {
                    inBinaryPreviousSignedData = new IEUSignCP.EUMarshal(previousSignedDataBinary);
                }
                //
                // output signed data
                //
                if (signedDataString != null)
                {
                    signedData = new IEUSignCP.EUMarshal(
                                                        false,
                                                        IntPtr.Zero);
                }
                else if (signedDataBinary != null)
                {
                    certId = new IEUSignCP.EUMarshal(
                                                    true,
                                                    IntPtr.Zero);
                }

                // appendCertificate true becomes 1 and false becomes 0. Then come the previous
                // signed data slots and the two output slots.
                errorCode = (int)EUAppendSignInternal(
                                //
                                // may append own certificate
                                //
                                appendCertificate ? 1 : 0,
                                //
                                // previous signed data
                                //
                                inPreviousSignedData.DataPtr,
                                inBinaryPreviousSignedData.DataPtr,
                                inBinaryPreviousSignedData.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                signedData.DataPtr,
                                certId.DataPtr,
                                certId.BinaryDataLengthPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signedDataString != null)
                {
                    signedDataString = signedData.GetStringData(true, true);
                }
                else if (signedDataBinary != null)
                {
                    // The binary result is read from certId, the wrapper created for binary output
                    // above.
                    signedDataBinary = certId.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Releases both output wrappers on every exit path.
                if (signedData != null)
                {
                    signedData.FreeData();
                }
                if (certId != null)
                {
                    certId.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Removes the signature at signIndex from previously signed data and returns the remaining
        /// signed data in the format selected by the ref parameters. It uses the same wrappers,
        /// selection order and release rules as AppendSignInternalInternal.
        /// </summary>
        static private int  RemoveSignInternal(
                int signIndex,
                string  previousSignedDataString,
                byte[]  previousSignedDataBinary,
                ref string  signedDataString,
                ref byte[]  signedDataBinary)
        {
            IEUSignCP.EUMarshal signedData = null,
                                certId = null;

            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inPreviousSignedData = new IEUSignCP.EUMarshal(),
                                    inBinaryPreviousSignedData= new IEUSignCP.EUMarshal();

                signedData = new IEUSignCP.EUMarshal();
                certId = new IEUSignCP.EUMarshal();

                //
                // previous signed data
                //
                if (previousSignedDataString != null)
                {
                    inPreviousSignedData = new IEUSignCP.EUMarshal(previousSignedDataString, true);
                }
                else if (previousSignedDataBinary != null)
                {
                    inBinaryPreviousSignedData = new IEUSignCP.EUMarshal(previousSignedDataBinary);
                }
                //
                // output signed data
                //
                if (signedDataString != null)
                {
                    signedData = new IEUSignCP.EUMarshal(
                                                        false,
                                                        IntPtr.Zero);
                }
                else if (signedDataBinary != null)
                {
                    certId = new IEUSignCP.EUMarshal(
                                                    true,
                                                    IntPtr.Zero);
                }

                // signIndex goes first, widened to pointer size, followed by the input slots and
                // the output slots.
                errorCode = (int)EURemoveSign(
                                new IntPtr(signIndex),
                                //
                                // previous signed data
                                //
                                inPreviousSignedData.DataPtr,
                                inBinaryPreviousSignedData.DataPtr,
                                inBinaryPreviousSignedData.DataLength,
                                //
                                // output sign can be in string or binary format
                                //
                                signedData.DataPtr,
                                certId.DataPtr,
                                certId.BinaryDataLengthPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                if (signedDataString != null)
                {
                    // The result is copied before finally frees signedData and certId.
                    signedDataString = signedData.GetStringData(true, true);
                }
                else if (signedDataBinary != null)
                {
                    signedDataBinary = certId.GetBinaryData(true);
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (signedData != null)
                {
                    signedData.FreeData();
                }
                if (certId != null)
                {
                    certId.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// File form of RemoveSignInternal. It reads fileNameWithPreviousSign, removes the
        /// signature at signIndex, writes the result to fileNameWithSign and reports only an error
        /// code.
        /// </summary>
        static private int RemoveSignFileInternal(
                int signIndex,
                string fileNameWithPreviousSign,
                string fileNameWithSign)
        {
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inFileNameWithPreviousSign = new IEUSignCP.EUMarshal(fileNameWithPreviousSign, true),
                                    inFileNameWithSign = new IEUSignCP.EUMarshal(fileNameWithSign, true);

                // The index is widened to pointer size, then the two names are passed as string
                // pointers.
                errorCode = (int)EURemoveSignFile(
                                                new IntPtr(signIndex),
                                                inFileNameWithPreviousSign.DataPtr,
                                                inFileNameWithSign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Verifies only the signature at signIndex over separately supplied data and returns that
        /// signer's details. Data is one pointer-and-length pair, the signature keeps string and
        /// binary slots, and the sign-info block is either handed to signInfo or freed.
        /// </summary>
        static private int VerifyDataSpecificInternal(
                string  dataString,
                byte[]  dataBinary,
                int     signIndex,
                string  signString,
                byte[]  signBinary,
                out EU_SIGN_INFO    signInfo)
        {
            IEUSignCP.EUMarshal sign = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inData = new IEUSignCP.EUMarshal(),
                                    inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                // Sign-info block allocated and its first word zeroed before the inputs are
                // wrapped.
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                //
                // data to verify
                //
                if (dataString != null)
                {
                    inData = new IEUSignCP.EUMarshal(dataString, false);
                }
                else if (dataBinary != null)
                {
                    inData = new IEUSignCP.EUMarshal(dataBinary);
                }
                //
                // sign to verify
                //
                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // Arguments are the data pair, the widened index, the signature slots and the
                // sign-info buffer.
                errorCode = (int)EUVerifyDataSpecific(
                                //
                                // data to verify
                                //
                                inData.DataPtr,
                                inData.DataLength,
                                new IntPtr(signIndex),
                                //
                                // sign to verify
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // signInfo takes the block when it reports a pointer; otherwise finally frees it.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Verifies the signature at signIndex within signed data that is given as a string or as
        /// bytes. It returns the content produced by the native call in data and the signer details
        /// in signInfo.
        /// </summary>
        static private int VerifyDataInternalSpecificInternal(
                int     signIndex,
                string  signedDataString,
                byte[]  signedDataBinary,
                out byte[] data,
                out EU_SIGN_INFO    signInfo)
        {
            // dataM receives the native content output; it is kept apart from the out parameter
            // data, which gets a managed copy.
            IEUSignCP.EUMarshal sign = null,
                                dataM = null;
            // data stays null on error paths, because it is assigned only after the native call
            // succeeds.
            data = null;

            signInfo = new EU_SIGN_INFO();
            signInfo.filled = false;
            signInfo.intSignInfo = IntPtr.Zero;
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inSignedData = new IEUSignCP.EUMarshal(),
                                    inBinarySignedData = new IEUSignCP.EUMarshal();

                // Binary output wrapper whose length pointer lets the native code report the
                // content size.
                dataM = new IEUSignCP.EUMarshal(true, IntPtr.Zero);
                sign = new IEUSignCP.EUMarshal(EUMarshal.EU_SIGN_INFO_SIZE);

                /* !!! It is important !!! */
                Marshal.WriteInt32(sign.DataPtr, 0);
                /* !!! It is important !!! */

                //
                // signed data to verify
                //
                if (signedDataString != null)
                {
                    inSignedData = new IEUSignCP.EUMarshal(signedDataString, true);
                }
                else if (signedDataBinary != null)
                {
                    inBinarySignedData = new IEUSignCP.EUMarshal(signedDataBinary);
                }

                // Arguments are the widened index, the signed data in string and binary slots, the
                // content output with its length pointer, and the sign-info buffer.
                errorCode = (int)EUVerifyDataInternalSpecific(
                                new IntPtr(signIndex),
                                //
                                // signed data to verify
                                //
                                inSignedData.DataPtr,
                                inBinarySignedData.DataPtr,
                                inBinarySignedData.DataLength,
                                //
                                // data
                                //
                                dataM.DataPtr,
                                dataM.BinaryDataLengthPtr,
                                //
                                // output sign info
                                //
                                sign.DataPtr);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }

                // Signer details are taken first, then the content is copied out of dataM before
                // the finally block frees it.
                signInfo = new IEUSignCP.EU_SIGN_INFO(sign);
                if (signInfo.signInfoPtr != null)
                {
                    sign = null;
                }
                data = dataM.GetBinaryData(true);
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            finally
            {
                // Frees the sign-info block unless it was handed over, and releases the content
                // wrapper on every path.
                if (sign != null)
                {
                    FreeSignInfoInternal(sign, IntPtr.Zero);
                }
                if (dataM != null)
                {
                    dataM.FreeData();
                }
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Starts an append-signature operation by passing the previous signature, string preferred
        /// over bytes, to the native code. Nothing comes back except the error code.
        /// </summary>
        static private int AppendSignBeginInternal(
                string  previousSignString,
                byte[]  previousSignBinary)
        {
            try
            {
                int                 errorCode;

                // Defaults cover whichever previous-signature form is absent.
                IEUSignCP.EUMarshal inPreviousSign = new IEUSignCP.EUMarshal(),
                                    inBinaryPreviousSign = new IEUSignCP.EUMarshal();

                //
                // previous sign
                //
                if (previousSignString != null)
                {
                    inPreviousSign = new IEUSignCP.EUMarshal(previousSignString, true);
                }
                else if (previousSignBinary != null)
                {
                    inBinaryPreviousSign = new IEUSignCP.EUMarshal(previousSignBinary);
                }

                // Only the previous signature slots are passed; there is no data and no output
                // buffer at this step.
                errorCode = (int)EUAppendSignBegin(
                                //
                                // previous sign
                                //
                                inPreviousSign.DataPtr,
                                inBinaryPreviousSign.DataPtr,
                                inBinaryPreviousSign.DataLength);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }

        /// <summary>
        /// Starts verifying the signature at signIndex without supplying data. Only the widened
        /// index and the signature, as a string or as bytes, reach the native call.
        /// </summary>
        static private int VerifyDataSpecificBeginInternal(
                int     signIndex,
                string  signString,
                byte[]  signBinary)
        {
            try
            {
                int                 errorCode;

                IEUSignCP.EUMarshal inSign = new IEUSignCP.EUMarshal(),
                                    inBinarySign = new IEUSignCP.EUMarshal();

                //
                // sign to verify
                //
                if (signString != null)
                {
                    inSign = new IEUSignCP.EUMarshal(signString, true);
                }
                else if (signBinary != null)
                {
                    inBinarySign = new IEUSignCP.EUMarshal(signBinary);
                }

                // The index leads, followed by the signature string pointer and the binary pointer
                // and length. The only result is the error code.
                errorCode = (int)EUVerifyDataSpecificBegin(
                                new IntPtr(signIndex),
                                //
                                // sign to verify
                                //
                                inSign.DataPtr,
                                inBinarySign.DataPtr,
                                inBinarySign.DataLength);
                if (errorCode != EU_ERROR_NONE)
                {
                    return errorCode;
                }
            }
            catch (EUSignCPException exception)
            {
                return exception.errorCode;
            }
            catch (Exception)
            {
                return EU_ERROR_UNKNOWN;
            }
            return EU_ERROR_NONE;
        }
        #endregion
    };
};
