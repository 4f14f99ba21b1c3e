/*
 * Wraps a native-style signing library as static methods: raw signing and verification, appended
 * (multiple) signatures, signing and verification by sign index, step-by-step context signing, RSA
 * signing, and signing with an explicit private key context. Almost every method passes its input
 * to a matching Internal routine, placing it in either the string slot or the binary slot and
 * putting null in the other. A zero status means success. Any nonzero status is first handed to
 * RaiseError and then returned, if control comes back. Output pairs work the same way: the unused
 * form goes to a throwaway local, and the requested output is preset to an empty value before the
 * call. The string overloads of the Ctx signing methods sign to bytes and then Base64-encode the
 * result.
 */
using System;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        /// <summary>
        /// Verifies a signature against a hash given as a string, at a chosen time. signIndex,
        /// onTime, offline and noCRL pass through unchanged, and signInfo comes straight from the
        /// internal call.
        /// </summary>
        public static int VerifyHashOnTimeEx(string hash, int signIndex, byte[] sign, string onTime, bool offline, bool noCRL, out EU_SIGN_INFO signInfo)
        {
            // The argument order is hash string, hash bytes, index, sign string, sign bytes. Here
            // the hash uses the string slot and the signature uses the binary slot.
            int _result = VerifyHashOnTimeExInternal(hash, null, signIndex, null, sign, onTime, offline, noCRL, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Same check with both the hash and the signature as bytes, so both string slots receive
        /// null.
        /// </summary>
        public static int VerifyHashOnTimeEx(byte[] hash, int signIndex, byte[] sign, string onTime, bool offline, bool noCRL, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyHashOnTimeExInternal(null, hash, signIndex, null, sign, onTime, offline, noCRL, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Mixed form with a binary hash and a string signature. The string sign goes in the fourth
        /// slot, and the binary sign slot is null.
        /// </summary>
        public static int VerifyHashOnTimeEx(byte[] hash, int signIndex, string sign, string onTime, bool offline, bool noCRL, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyHashOnTimeExInternal(null, hash, signIndex, sign, null, onTime, offline, noCRL, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Raw-signs string data and returns the signature as a string. The binary output slot is
        /// fed a local that is dropped after the call.
        /// </summary>
        public static int RawSignData(string data, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            // An out parameter must be definitely assigned before it can be passed by ref, so sign
            // starts as an empty string. If the internal call fails without writing it, the caller
            // gets that empty string together with the nonzero code.
            sign = "";
            _result = RawSignDataInternal(data, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data in, binary signature out. The string output slot gets a local that is never
        /// read afterwards.
        /// </summary>
        public static int RawSignData(string data, out byte[] sign)
        {
            int _result;
            string _signString = null;
            // Starts the binary output as a zero-length array rather than null, for the same
            // definite-assignment reason as in the string overload.
            sign = new byte[0];
            _result = RawSignDataInternal(data, null, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data in, binary signature out. The data travels in the second slot and the first
        /// slot is null.
        /// </summary>
        public static int RawSignData(byte[] data, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = RawSignDataInternal(null, data, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data in, string signature out. This mirrors the string-data variant, with only
        /// the input slot swapped.
        /// </summary>
        public static int RawSignData(byte[] data, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = RawSignDataInternal(null, data, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Raw-verifies string data against a string signature. signInfo is filled only by the
        /// internal call; this wrapper does not preset it.
        /// </summary>
        public static int RawVerifyData(string data, string sign, out EU_SIGN_INFO signInfo)
        {
            // The slots are data string, data bytes, sign string, sign bytes. Exactly one slot of
            // each pair is non-null in every overload of this method.
            int _result = RawVerifyDataInternal(data, null, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data with a binary signature. The sign string slot is null and the bytes go in
        /// the fourth position.
        /// </summary>
        public static int RawVerifyData(string data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataInternal(data, null, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data and binary signature.
        /// </summary>
        public static int RawVerifyData(byte[] data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataInternal(null, data, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data with a string signature.
        /// </summary>
        public static int RawVerifyData(byte[] data, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataInternal(null, data, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Like RawVerifyData, but a certificate is given up front as bytes. It always leads the
        /// argument list and has no string form.
        /// </summary>
        public static int RawVerifyDataEx(byte[] cert, string data, string sign, out EU_SIGN_INFO signInfo)
        {
            // The order after the certificate is data string, data bytes, sign string, sign bytes.
            // Here that is string data with a string sign.
            int _result = RawVerifyDataExInternal(cert, data, null, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data with a binary signature. Both middle slots, for data bytes and sign string,
        /// are null.
        /// </summary>
        public static int RawVerifyDataEx(byte[] cert, string data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataExInternal(cert, data, null, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data and binary signature, after the certificate.
        /// </summary>
        public static int RawVerifyDataEx(byte[] cert, byte[] data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataExInternal(cert, null, data, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data with a string signature, after the certificate.
        /// </summary>
        public static int RawVerifyDataEx(byte[] cert, byte[] data, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyDataExInternal(cert, null, data, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Raw-signs a hash value given as a string and returns a string signature. The shape
        /// matches RawSignData, but the call goes to the hash routine.
        /// </summary>
        public static int RawSignHash(string hash, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = RawSignHashInternal(hash, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String hash in, binary signature out. The string output slot gets a discarded local.
        /// </summary>
        public static int RawSignHash(string hash, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = RawSignHashInternal(hash, null, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash in, binary signature out.
        /// </summary>
        public static int RawSignHash(byte[] hash, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = RawSignHashInternal(null, hash, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash in, string signature out.
        /// </summary>
        public static int RawSignHash(byte[] hash, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = RawSignHashInternal(null, hash, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Raw-verifies a signature against a string hash. The slot order is hash string, hash
        /// bytes, sign string, sign bytes.
        /// </summary>
        public static int RawVerifyHash(string hash, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyHashInternal(hash, null, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String hash with a binary signature.
        /// </summary>
        public static int RawVerifyHash(string hash, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyHashInternal(hash, null, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash and binary signature.
        /// </summary>
        public static int RawVerifyHash(byte[] hash, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyHashInternal(null, hash, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash with a string signature.
        /// </summary>
        public static int RawVerifyHash(byte[] hash, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyHashInternal(null, hash, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File-to-file raw signing. Both names are forwarded as given, with the source first and
        /// the signature file second.
        /// </summary>
        public static int RawSignFile(string fileName, string fileNameWithSign)
        {
            int _result = RawSignFileInternal(fileName, fileNameWithSign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// The signature file name comes before the data file name here, which is the reverse of
        /// RawSignFile's order.
        /// </summary>
        public static int RawVerifyFile(string fileNameWithSign, string fileName, out EU_SIGN_INFO signInfo)
        {
            int _result = RawVerifyFileInternal(fileNameWithSign, fileName, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Reports through isAlreadySigned whether a signature given as a string is already signed.
        /// The returned int is only the status, not that answer.
        /// </summary>
        public static int IsAlreadySigned(string sign, out bool isAlreadySigned)
        {
            int _result = IsAlreadySignedInternal(sign, null, out isAlreadySigned);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary form of the same check. The string slot is null.
        /// </summary>
        public static int IsAlreadySigned(byte[] sign, out bool isAlreadySigned)
        {
            int _result = IsAlreadySignedInternal(null, sign, out isAlreadySigned);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form. Only the name of the file holding the signature is passed.
        /// </summary>
        public static int IsFileAlreadySigned(string fileNameWithSign, out bool isAlreadySigned)
        {
            int _result = IsFileAlreadySignedInternal(fileNameWithSign, out isAlreadySigned);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Full form that exposes every slot. The caller decides which half of each pair to fill,
        /// and both output refs are forwarded untouched, so their incoming values reach
        /// AppendSignInternal.
        /// </summary>
        public static int AppendSign(string dataString, byte[] dataBinary, string previousSignString, byte[] previousSignBinary,
            ref string signString, ref byte[] signBinary)
        {
            int _result = AppendSignInternal(dataString, dataBinary, previousSignString, previousSignBinary, ref signString, ref signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Although sign is a ref parameter, its incoming value is not used: it is overwritten
        /// before the call.
        /// </summary>
        public static int AppendSign(string data, string previousSign, ref string sign)
        {
            int _result;
            byte[] _signBinary = null;
            // Any value the caller passed in sign is discarded here, so this overload cannot carry
            // a previous result forward through sign.
            sign = "";
            _result = AppendSignInternal(data, null, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data and a binary previous signature produce a binary signature. The incoming
        /// contents of sign are replaced with an empty array.
        /// </summary>
        public static int AppendSign(string data, byte[] previousSign, ref byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignInternal(data, null, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data and a binary previous signature give a binary result.
        /// </summary>
        public static int AppendSign(byte[] data, byte[] previousSign, ref byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignInternal(null, data, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data and a string previous signature give a string result.
        /// </summary>
        public static int AppendSign(byte[] data, string previousSign, ref string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = AppendSignInternal(null, data, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Despite its name, this is a public wrapper that calls AppendSignInternalInternal. It
        /// takes no data, only the appendCertificate flag and a previous signature in either form.
        /// </summary>
        public static int AppendSignInternal(bool appendCertificate, string previousSignString, byte[] previousSignBinary,
            ref string signString, ref byte[] signBinary)
        {
            // Both output refs go straight through, as in the full AppendSign overload, so the
            // caller's starting values are visible to the inner call.
            int _result = AppendSignInternalInternal(appendCertificate, previousSignString, previousSignBinary, ref signString, ref signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String previous signature, string output. sign is reset before the call, so its incoming
        /// value is lost.
        /// </summary>
        public static int AppendSignInternal(bool appendCertificate, string previousSign, ref string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = AppendSignInternalInternal(appendCertificate, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String previous signature, binary output.
        /// </summary>
        public static int AppendSignInternal(bool appendCertificate, string previousSign, ref byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignInternalInternal(appendCertificate, previousSign, null, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary previous signature, binary output.
        /// </summary>
        public static int AppendSignInternal(bool appendCertificate, byte[] previousSign, ref byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignInternalInternal(appendCertificate, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary previous signature, string output.
        /// </summary>
        public static int AppendSignInternal(bool appendCertificate, byte[] previousSign, ref string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = AppendSignInternalInternal(appendCertificate, null, previousSign, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Full form of signature removal. signIndex selects which signature to remove, and both
        /// the previous-signature pair and the output pair pass through unchanged.
        /// </summary>
        public static int RemoveSign(int signIndex, string previousSignString, byte[] previousSignBinary, ref string signString,
            ref byte[] signBinary)
        {
            int _result = RemoveSignInternal(signIndex, previousSignString, previousSignBinary, ref signString, ref signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Unlike AppendSign, these convenience overloads use out parameters. That matches the
        /// reset of sign before the call, which ignores any incoming value anyway.
        /// </summary>
        public static int RemoveSign(int signIndex, string previousSign, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = RemoveSignInternal(signIndex, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String input, binary output with the remaining signatures.
        /// </summary>
        public static int RemoveSign(int signIndex, string previousSign, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = RemoveSignInternal(signIndex, previousSign, null, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary input, binary output.
        /// </summary>
        public static int RemoveSign(int signIndex, byte[] previousSign, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = RemoveSignInternal(signIndex, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary input, string output.
        /// </summary>
        public static int RemoveSign(int signIndex, byte[] previousSign, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = RemoveSignInternal(signIndex, null, previousSign, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form of RemoveSign. It reads from the file with the previous signature and writes
        /// to fileNameWithSign, with signIndex forwarded.
        /// </summary>
        public static int RemoveSignFile(int signIndex, string fileNameWithPreviousSign, string fileNameWithSign)
        {
            int _result = RemoveSignFileInternal(signIndex, fileNameWithPreviousSign, fileNameWithSign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Verifies one signature, chosen by signIndex, against detached data. All five inputs are
        /// forwarded exactly as the caller set them.
        /// </summary>
        public static int VerifyDataSpecific(string dataString, byte[] dataBinary,
            int signIndex, string signString, byte[] signBinary,
            out EU_SIGN_INFO info)
        {
            int _result = VerifyDataSpecificInternal(dataString, dataBinary, signIndex, signString, signBinary, out info);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data with a string signature. The order is data string, data bytes, index, sign
        /// string, sign bytes.
        /// </summary>
        public static int VerifyDataSpecific(string data, int signIndex, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataSpecificInternal(data, null, signIndex, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data with a binary signature.
        /// </summary>
        public static int VerifyDataSpecific(string data, int signIndex, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataSpecificInternal(data, null, signIndex, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data with a binary signature.
        /// </summary>
        public static int VerifyDataSpecific(byte[] data, int signIndex, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataSpecificInternal(null, data, signIndex, null, sign, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data with a string signature.
        /// </summary>
        public static int VerifyDataSpecific(byte[] data, int signIndex, string sign, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataSpecificInternal(null, data, signIndex, sign, null, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Verifies the signature at signIndex inside signed data, where the data travels with the
        /// signature. The embedded data comes back as bytes in data.
        /// </summary>
        public static int VerifyDataInternalSpecific(int signIndex, string signedDataString, byte[] signedDataBinary,
            out byte[] data, out EU_SIGN_INFO info)
        {
            int _result = VerifyDataInternalSpecificInternal(signIndex, signedDataString, signedDataBinary, out data, out info);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String signed data. data and signInfo are produced only by the internal call and are not
        /// preset here.
        /// </summary>
        public static int VerifyDataInternalSpecific(int signIndex, string signedData, out byte[] data, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataInternalSpecificInternal(signIndex, signedData, null, out data, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary signed data.
        /// </summary>
        public static int VerifyDataInternalSpecific(int signIndex, byte[] signedData, out byte[] data, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataInternalSpecificInternal(signIndex, null, signedData, out data, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Passes only a previous signature and returns nothing but the status code, so its effect
        /// reaches callers only through later calls into the same class.
        /// </summary>
        public static int AppendSignBegin(string previousSign)
        {
            int _result = AppendSignBeginInternal(previousSign, null);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary previous-signature form of AppendSignBegin.
        /// </summary>
        public static int AppendSignBegin(byte[] previousSign)
        {
            int _result = AppendSignBeginInternal(null, previousSign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Takes a signature index and a string signature and yields only a status code. No
        /// signInfo is returned here.
        /// </summary>
        public static int VerifyDataSpecificBegin(int signIndex, string sign)
        {
            int _result = VerifyDataSpecificBeginInternal(signIndex, sign, null);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary form. The sign bytes go in the third slot.
        /// </summary>
        public static int VerifyDataSpecificBegin(int signIndex, byte[] sign)
        {
            int _result = VerifyDataSpecificBeginInternal(signIndex, null, sign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form of appending a signature. The externalSign flag and all three file names are
        /// forwarded unchanged, in the order data file, previous-signature file, output file.
        /// </summary>
        public static int AppendSignFile(string fileName, string fileNameWithPreviousSign, string fileNameWithSign,
            bool externalSign)
        {
            int _result = AppendSignFileInternal(fileName, fileNameWithPreviousSign, fileNameWithSign, externalSign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form of index-based verification. Like RawVerifyFile, the signature file name comes
        /// before the data file name.
        /// </summary>
        public static int VerifyFileSpecific(int signIndex, string fileNameWithSign, string fileName, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyFileSpecificInternal(signIndex, fileNameWithSign, fileName, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Full form of appending a signature over a hash. As with AppendSign, both output refs
        /// reach the internal call with the caller's values.
        /// </summary>
        public static int AppendSignHash(string hashString, byte[] hashBinary, string previousSignString, byte[] previousSignBinary,
            ref string signString, ref byte[] signBinary)
        {
            int _result = AppendSignHashInternal(hashString, hashBinary, previousSignString, previousSignBinary, ref signString, ref signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Only two convenience forms exist here, both-string and both-binary. Mixed string/binary
        /// combinations need the full overload.
        /// </summary>
        public static int AppendSignHash(string hash, string previousSign, ref string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = AppendSignHashInternal(hash, null, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash and binary previous signature. sign is reset to an empty array before the
        /// call.
        /// </summary>
        public static int AppendSignHash(byte[] hash, byte[] previousSign, ref byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignHashInternal(null, hash, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Verifies the signature at signIndex against a hash. All five inputs are forwarded as
        /// given.
        /// </summary>
        public static int VerifyHashSpecific(string hashString, byte[] hashBinary,
            int signIndex, string signString, byte[] signBinary,
            out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyHashSpecificInternal(hashString, hashBinary, signIndex, signString, signBinary, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String hash and string signature.
        /// </summary>
        public static int VerifyHashSpecific(string hash, int signIndex, string sign, out EU_SIGN_INFO info)
        {
            int _result = VerifyHashSpecificInternal(hash, null, signIndex, sign, null, out info);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash and binary signature. Mixed forms again need the full overload.
        /// </summary>
        public static int VerifyHashSpecific(byte[] hash, int signIndex, byte[] sign, out EU_SIGN_INFO info)
        {
            int _result = VerifyHashSpecificInternal(null, hash, signIndex, null, sign, out info);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Builds a signature with no signers from data that is accepted only as bytes. The output
        /// is a string, and the binary slot is a discarded local.
        /// </summary>
        public static int CreateEmptySign(byte[] data, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = CreateEmptySignInternal(data, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Same input, binary output.
        /// </summary>
        public static int CreateEmptySign(byte[] data, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = CreateEmptySignInternal(data, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Produces a signer structure from a string hash, returned as a string. There are only
        /// string-to-string and binary-to-binary forms.
        /// </summary>
        public static int CreateSigner(string hash, out string signer)
        {
            int _result;
            byte[] _signerBinary = null;
            signer = "";
            _result = CreateSignerInternal(hash, null, ref signer, ref _signerBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary hash in, binary signer out.
        /// </summary>
        public static int CreateSigner(byte[] hash, out byte[] signer)
        {
            int _result;
            string _signerString = null;
            signer = new byte[0];
            _result = CreateSignerInternal(null, hash, ref _signerString, ref signer);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Adds an already-built signer to a previous signature. The certificate has only a binary
        /// form and sits between the signer pair and the previous-signature pair.
        /// </summary>
        public static int AppendSigner(string signerString, byte[] signerBinary, byte[] certificate,
            string previousSignString, byte[] previousSignBinary,
            ref string signString, ref byte[] signBinary)
        {
            int _result = AppendSignerInternal(signerString, signerBinary, certificate, previousSignString, previousSignBinary, ref signString, ref signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String signer and string previous signature give a string result. The certificate is
        /// always bytes.
        /// </summary>
        public static int AppendSigner(string signer, byte[] certificate, string previousSign, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = AppendSignerInternal(signer, null, certificate, previousSign, null, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// All-binary form.
        /// </summary>
        public static int AppendSigner(byte[] signer, byte[] certificate, byte[] previousSign, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = AppendSignerInternal(null, signer, certificate, null, previousSign, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// context is passed by ref, so the internal call may replace the handle. The caller must
        /// keep the value it holds after each call and pass that to the next Continue call and to
        /// SignDataEndCtx.
        /// </summary>
        public static int SignDataContinueCtx(ref IntPtr context, string data)
        {
            int _result = SignDataContinueCtxInternal(ref context, data, null);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary chunk form. The string slot is null.
        /// </summary>
        public static int SignDataContinueCtx(ref IntPtr context, byte[] data)
        {
            int _result = SignDataContinueCtxInternal(ref context, null, data);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Finishes context signing. context is passed by value here, and appendCert is forwarded
        /// unchanged.
        /// </summary>
        public static int SignDataEndCtx(IntPtr context, bool appendCert, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = SignDataEndCtxInternal(context, appendCert, ref _signString, ref sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String output form. The binary output slot is a discarded local.
        /// </summary>
        public static int SignDataEndCtx(IntPtr context, bool appendCert, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = SignDataEndCtxInternal(context, appendCert, ref sign, ref _signBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Opens a verification context from a string signature. The handle set in context is the
        /// one that VerifyDataContinueCtx and VerifyDataEndCtx take.
        /// </summary>
        public static int VerifyDataBeginCtx(string sign, out IntPtr context)
        {
            int _result = VerifyDataBeginCtxInternal(sign, null, out context);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary-signature form of opening the context.
        /// </summary>
        public static int VerifyDataBeginCtx(byte[] sign, out IntPtr context)
        {
            int _result = VerifyDataBeginCtxInternal(null, sign, out context);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Unlike SignDataContinueCtx, the verification context is passed by value, so this call
        /// cannot replace the caller's handle.
        /// </summary>
        public static int VerifyDataContinueCtx(IntPtr context, string data)
        {
            int _result = VerifyDataContinueCtxInternal(context, data, null);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary chunk form.
        /// </summary>
        public static int VerifyDataContinueCtx(IntPtr context, byte[] data)
        {
            int _result = VerifyDataContinueCtxInternal(context, null, data);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Completes verification for the context and returns signInfo from the internal call.
        /// </summary>
        public static int VerifyDataEndCtx(IntPtr context, out EU_SIGN_INFO signInfo)
        {
            int _result = VerifyDataEndCtxInternal(context, out signInfo);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// RSA signing of string data with a string result. appendCert and externalSign are
        /// forwarded unchanged.
        /// </summary>
        public static int SignDataRSA(string data, bool appendCert, bool externalSign, out string signedData)
        {
            int _result;
            byte[] _signedData = null;
            signedData = "";
            // The binary data slot receives _signedData, which is still null at this point. The
            // same local then serves as the throwaway binary output.
            _result = SignDataRSAInternal(data, _signedData, appendCert, externalSign, ref signedData, ref _signedData);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data, binary result. _signString is a byte array despite its name.
        /// </summary>
        public static int SignDataRSA(string data, bool appendCert, bool externalSign, out byte[] signedData)
        {
            int _result;
            byte[]  _signString = null;
            string _signedDataString = null;
            signedData = new byte[0];
            // _signString (null) fills the binary data slot, and _signedDataString is the unused
            // string output.
            _result = SignDataRSAInternal(data, _signString, appendCert, externalSign, ref _signedDataString, ref signedData);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data, binary result. The string data slot is null and _signedData is the unused
        /// string output.
        /// </summary>
        public static int SignDataRSA(byte[] data, bool appendCert, bool externalSign, out byte[] signedData)
        {
            int _result;
            string _signedData = null;
            signedData = new byte[0];
            _result = SignDataRSAInternal(null, data, appendCert, externalSign, ref _signedData, ref signedData);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data, string result.
        /// </summary>
        public static int SignDataRSA(byte[] data, bool appendCert, bool externalSign, out string signedData)
        {
            int _result;
            byte[] _signedDataBinary = null;
            signedData = "";
            _result = SignDataRSAInternal(null, data, appendCert, externalSign, ref signedData, ref _signedDataBinary);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Unlike the Ctx variants, no context handle is passed here. Only the data chunk reaches
        /// the internal routine.
        /// </summary>
        public static int SignDataRSAContinue(string data)
        {
            int _result = SignDataRSAContinueInternal(data, null);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary chunk form.
        /// </summary>
        public static int SignDataRSAContinue(byte[] data)
        {
            int _result = SignDataRSAContinueInternal(null, data);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Finishes RSA signing without a context and returns a string signature.
        /// </summary>
        public static int SignDataRSAEnd(bool appendCert, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = SignDataRSAEndInternal(appendCert, ref sign, ref _signBinary);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary output form.
        /// </summary>
        public static int SignDataRSAEnd(bool appendCert, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = SignDataRSAEndInternal(appendCert, ref _signString, ref sign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// The RSA context is passed by ref, as in SignDataContinueCtx, so the caller must keep
        /// whatever handle the call leaves in context.
        /// </summary>
        public static int SignDataRSAContinueCtx(ref IntPtr context, string data)
        {
            int _result = SignDataRSAContinueCtxInternal(ref context, data, null);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary chunk form.
        /// </summary>
        public static int SignDataRSAContinueCtx(ref IntPtr context, byte[] data)
        {
            int _result = SignDataRSAContinueCtxInternal(ref context, null, data);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Finishes RSA context signing. The context is passed by value, and the output is a
        /// string.
        /// </summary>
        public static int SignDataRSAEndCtx(IntPtr context, bool appendCert, out string sign)
        {
            int _result;
            byte[] _signBinary = null;
            sign = "";
            _result = SignDataRSAEndCtxInternal(context, appendCert, ref sign, ref _signBinary);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary output form.
        /// </summary>
        public static int SignDataRSAEndCtx(IntPtr context, bool appendCert, out byte[] sign)
        {
            int _result;
            string _signString = null;
            sign = new byte[0];
            _result = SignDataRSAEndCtxInternal(context, appendCert, ref _signString, ref sign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form of RSA signing. externalSign is forwarded with both file names.
        /// </summary>
        public static int SignFileRSA(string fileName, string fileNameWithSign, bool externalSign)
        {
            int _result = SignFileRSAInternal(fileName, fileNameWithSign, externalSign);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Reports through isOldFormatSign whether the given string data is in the older format.
        /// The int return is the status only.
        /// </summary>
        public static int IsOldFormatSign(string data, out bool isOldFormatSign)
        {
            int _result = IsOldFormatSignInternal(data, null, out isOldFormatSign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary form of the same check.
        /// </summary>
        public static int IsOldFormatSign(byte[] data, out bool isOldFormatSign)
        {
            int _result = IsOldFormatSignInternal(null, data, out isOldFormatSign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form. Only the file name is passed.
        /// </summary>
        public static int IsOldFormatSignFile(string fileName, out bool isOldFormatSign)
        {
            int _result = IsOldFormatSignFileInternal(fileName, out isOldFormatSign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Signs from an existing hash context, using the given private key context. signAlgo is
        /// passed through as an int with no checks here.
        /// </summary>
        public static int CtxSignHash(IntPtr privateKeyContext, int signAlgo, IntPtr hashContext,
            bool appendCert, out byte[] sign)
        {
            int _result = CtxSignHashInternal(privateKeyContext, signAlgo, hashContext, appendCert, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// This variant works in two steps: it signs to bytes, then Base64-encodes the result into
        /// sign. Each step's failure goes to RaiseError.
        /// </summary>
        public static int CtxSignHash(IntPtr privateKeyContext, int signAlgo, IntPtr hashContext,
            bool appendCert, out string sign)
        {
            // sign is assigned up front so the early return after a failed signing step still
            // satisfies the out rule. The caller then sees null.
            sign = null;
            int _result;
            byte[] _signBinary;
            _result = CtxSignHashInternal(privateKeyContext, signAlgo, hashContext, appendCert, out _signBinary);

            // On a signing failure the method returns at once, so BASE64Encode is never called
            // with an unset buffer.
            if (_result != 0)
            {
                RaiseError(_result);
                return _result;
            }

            // Here _result is replaced by the encoding status. For example, if signing returns 0
            // and encoding returns 3, the method returns 3, not 0.
            _result = BASE64Encode(_signBinary, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Signs a hash value given as bytes. The string hash slot is null.
        /// </summary>
        public static int CtxSignHashValue(IntPtr privateKeyContext, int signAlgo, byte[] hash,
            bool appendCert, out byte[] sign)
        {
            int _result = CtxSignHashValueInternal(privateKeyContext, signAlgo, null, hash, appendCert, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// The string hash goes into the internal call's string slot, but the signature still comes
        /// back as bytes and is Base64-encoded here.
        /// </summary>
        public static int CtxSignHashValue(IntPtr privateKeyContext, int signAlgo, string hash,
            bool appendCert, out string sign)
        {
            sign = null;
            int _result;
            byte[] _signBinary;
            // If this returns nonzero, the early return below leaves sign as null.
            _result = CtxSignHashValueInternal(privateKeyContext, signAlgo, hash, null,  appendCert, out _signBinary);
            if (_result != 0)
            {
                RaiseError(_result);
                return _result;
            }

            // The encoding status becomes the returned code, just as in CtxSignHash.
            _result = BASE64Encode(_signBinary, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }


        /// <summary>
        /// Signs string data with the private key context. external and appendCert are forwarded in
        /// that order, and the output is bytes.
        /// </summary>
        public static int CtxSignData(IntPtr privateKeyContext, int signAlgo, string data,
            bool external, bool appendCert, out byte[] sign)
        {
            int _result = CtxSignDataInternal(privateKeyContext, signAlgo, data, null, external, appendCert, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// String data with a string signature. It signs to bytes first, then Base64-encodes.
        /// </summary>
        public static int CtxSignData(IntPtr privateKeyContext, int signAlgo, string data,
            bool external, bool appendCert, out string sign)
        {
            sign = null;
            int _result;
            byte[] _signBinary;
            _result = CtxSignDataInternal(privateKeyContext, signAlgo, data, null, external, appendCert, out _signBinary);
            // A failed signing step returns here, with sign left null and no encoding attempted.
            if (_result != 0)
            {
                RaiseError(_result);
                return _result;
            }

            // A nonzero code from encoding is raised and returned in place of the signing step's
            // zero.
            _result = BASE64Encode(_signBinary, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }


        /// <summary>
        /// Binary data form with a binary result. The string data slot is null.
        /// </summary>
        public static int CtxSignData(IntPtr privateKeyContext, int signAlgo, byte[] data,
            bool external, bool appendCert, out byte[] sign)
        {
            int _result = CtxSignDataInternal(privateKeyContext, signAlgo, null, data, external, appendCert, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary data with a string result, by the same sign-then-encode sequence.
        /// </summary>
        public static int CtxSignData(IntPtr privateKeyContext, int signAlgo, byte[] data,
            bool external, bool appendCert, out string sign)
        {
            sign = null;
            int _result;
            byte[] _signBinary;
            _result = CtxSignDataInternal(privateKeyContext, signAlgo, null, data, external, appendCert, out _signBinary);
            // An early exit on signing failure leaves sign as null.
            if (_result != 0)
            {
                RaiseError(_result);
                return _result;
            }

            // The returned code reflects the encoding step once signing has succeeded.
            _result = BASE64Encode(_signBinary, out sign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }


        /// <summary>
        /// File signing with the private key context. The arguments go in their declared order,
        /// with the output file name last.
        /// </summary>
        public static int CtxSignFile(IntPtr privateKeyContext, int signAlgo, string fileName,
            bool external, bool appendCert,
            string fileNameWithSign)
        {
            int _result = CtxSignFileInternal(privateKeyContext, signAlgo, fileName, external, appendCert, fileNameWithSign);
            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Checks a string signature in the context of a private key and algorithm. The answer
        /// comes through isAlreadySigned, and the int is the status.
        /// </summary>
        public static int CtxIsAlreadySigned(IntPtr privateKeyContext, int signAlgo, string sign, out bool isAlreadySigned)
        {
            int _result = CtxIsAlreadySignedInternal(privateKeyContext, signAlgo, sign, null, out isAlreadySigned);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// Binary-signature form. The string slot is null.
        /// </summary>
        public static int CtxIsAlreadySigned(IntPtr privateKeyContext, int signAlgo, byte[] sign, out bool isAlreadySigned)
        {
            int _result = CtxIsAlreadySignedInternal(privateKeyContext, signAlgo, null, sign, out isAlreadySigned);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }

        /// <summary>
        /// File form. Only the signature file name is passed with the key context and algorithm.
        /// </summary>
        public static int CtxIsFileAlreadySigned(IntPtr privateKeyContext, int signAlgo,
            string fileNameWithSign, out bool isAlreadySigned)
        {
            int _result = CtxIsFileAlreadySignedInternal(privateKeyContext, signAlgo, fileNameWithSign, out isAlreadySigned);

            if (_result != 0)
                RaiseError(_result);
            return _result;
        }
    }
}
