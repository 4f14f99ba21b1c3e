using System;
using System.Collections.Generic;
using EUSignStandardCommon.Model;

namespace EUSignStandardCommon
{
    /// <summary>
    /// The platform's access to the signing library, obtained through DependencyService. The
    /// calls are synchronous; SignatureManager runs them off the UI thread.
    /// </summary>
    public interface ISignatureRepository
    {
        /// <summary>
        /// Raised when a hardware key was plugged in and handed to the library.
        /// </summary>
        event EventHandler<EventArgs> HardwareKeyPlugged;

        bool IsPrivateKeyReaded();

        void Initialize();

        EUResultBase ReadPrivateKey(KeyBase key, string password);

        /// <summary>
        /// key and password are used only when no private key is loaded yet.
        /// </summary>
        SignatureResult Sign(byte[] fileData, KeyBase key, string password);

        SignatureResult Verify(string signature, byte[] fileData);

        void ResetPrivateKey();

        /// <summary>
        /// key and password are used only when no private key is loaded yet. On success the
        /// result holds the local port of the gate.
        /// </summary>
        ConnectionResult SecureConnect(KeyBase key, string password, string gateName, string gatewayAddress, int gatewayPort);

        void SecureDisconnect(int port);

        List<HardwareKey> GetHardwareKeys();

        void InitUsb();
    }
}
