using Java.Security;
using Plugin.SimpleLogger.Abstractions;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Forms;

namespace Common.EUSignDroid
{
    public partial class IEUSignCP
    {
        /// <summary>
        /// Every public method in this part of the class follows one pattern. It forwards to a
        /// helper that does the work, passes any nonzero status to RaiseError, and then returns
        /// that same status, so zero is the only value callers should treat as success. The one
        /// native entry point that this part calls directly, EUCtxFreeHash, is declared in
        /// Common.EUSignDroid.cs.
        /// </summary>


        /// <summary>
        /// Устанавливает пароль для доступа к ключевому носителю
        /// </summary>
        public static int SetKeyMediaPassword()
        {
            // The two-argument SetKeyMediaPassword is a different overload of the same name. The
            // flag is true only when no media is given, and then the struct carries default field
            // values; the overload below passes false with the caller's struct.
            var ret = SetKeyMediaPassword(true, new EU_KEY_MEDIA());
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Устанавливает пароль для доступа к ключевому носителю
        /// </summary>
        /// <param name="keyMedia">Структура с параметрами ключевого носителя</param>
        public static int SetKeyMediaPassword(EU_KEY_MEDIA keyMedia)
        {
            // false together with the caller's struct is the counterpart of the true flag used in
            // the parameterless overload above.
            var ret = SetKeyMediaPassword(false, keyMedia);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }


        /// <summary>
        /// Изменяет пароль для доступа к личному ключу
        /// </summary>
        public static int ChangePrivateKeyPassword()
        {
            // With the flag true, the media struct has default values and no new password is
            // passed. The overload below passes false, the caller's media and the new password.
            var ret = ChangePrivateKeyPasswordInternal(true, new EU_KEY_MEDIA(), null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Изменяет пароль для доступа к личному ключу
        /// </summary>
        /// <param name="keyMedia">Структура с параметрами ключевого носителя</param>
        /// <param name="newPassword">Новый пароль для закрытого ключа</param>
        public static int ChangePrivateKeyPassword(EU_KEY_MEDIA keyMedia, string newPassword)
        {
            var ret = ChangePrivateKeyPasswordInternal(false, keyMedia, newPassword);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Изменяет пароль для доступа к зашифрованного программного ключа
        /// </summary>
        /// <param name="privKeySource">Буфер с закрытым ключом и сертификатом открытого ключа(зашифрованный) в формате (ASN.1 BER с применением base64 кодирования) </param>
        /// <param name="oldPassword">Старый пароль для закрытого ключа</param>
        /// <param name="newPassword">Новый пароль для закрытого ключа</param>
        /// <param name="privKeyTarget">Изменённый закрытый ключ</param>
        public static int ChangeSoftwarePrivateKeyPassword(byte[] privKeySource,
            string oldPassword, string newPassword, out byte[] privKeyTarget)
        {
            // privKeyTarget is an out parameter, so the helper assigns it on every path that
            // returns. Check the status, not the array, to know whether the password was changed.
            var ret = ChangeSoftwarePrivateKeyPasswordInternal(privKeySource, oldPassword, newPassword, out privKeyTarget);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }


        /// <summary>
        /// Копирует личный ключ(резервное копирование)
        /// </summary>
        public static int BackupPrivateKey()
        {
            int ret;
            EU_KEY_MEDIA emptyKeyMedia;
            emptyKeyMedia = new EU_KEY_MEDIA();
            // Source and target are two separate structs, both with default values. The flag is
            // true here and false in the overload that takes both media.
            ret = BackupPrivateKeyInternal(true, emptyKeyMedia, new EU_KEY_MEDIA());
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Копирует личный ключ(резервное копирование)
        /// </summary>
        /// <param name="sourceKeyMedia">Структура с параметрами источника ключей</param>
        /// <param name="targetKeyMedia">Структура с параметрами носителя ключей для записи</param>
        public static int BackupPrivateKey(EU_KEY_MEDIA sourceKeyMedia, EU_KEY_MEDIA targetKeyMedia)
        {
            var ret = BackupPrivateKeyInternal(false, sourceKeyMedia, targetKeyMedia);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Удаляет ключ из ключевого носителя
        /// </summary>
        public static int DestroyPrivateKey()
        {
            // The flag is true only in this parameterless form, with a default struct. The
            // overload below names the media whose key is removed.
            var ret = DestroyPrivateKeyInternal(true, new EU_KEY_MEDIA());
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Удаляет ключ из ключевого носителя
        /// </summary>
        /// <param name="keyMedia">Структура с параметрами ключевого носителя</param>
        public static int DestroyPrivateKey(EU_KEY_MEDIA keyMedia)
        {
            var ret = DestroyPrivateKeyInternal(false, keyMedia);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет наличие ключевого носителя и возвращает информацию о ключах на нем
        /// </summary>
        /// <param name="keyMedia">Структура с параметрами ключевого носителя</param>
        /// <param name="privKeyInfo">Информация о ключах на ключевом носителе</param>
        public static int GetKeyInfo(EU_KEY_MEDIA keyMedia, 
        out byte[] privKeyInfo)
        {
            // privKeyInfo is an out parameter, so the helper assigns it on every return. Only a
            // zero status means it holds key information.
            var ret = GetKeyInfoInternal(keyMedia, out privKeyInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет наличие ключа и возвращает информацию
        /// </summary>
        /// <param name="privateKey">Личный ключ</param>
        /// <param name="password">Пароль к ключу</param>
        /// <param name="privKeyInfo">Информация о ключе</param>
        public static int GetKeyInfoBinary(byte[] privateKey,
            string password, out byte[] privKeyInfo)
        {
            var ret = GetKeyInfoBinaryInternal(privateKey, password, out privKeyInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет наличие ключа в защищенном хранилище и возвращает информацию
        /// </summary>
        /// <param name="privateKeyFile">Файл на диске с личным ключом</param>
        /// <param name="password">Пароль к ключу</param>
        /// <param name="privKeyInfo">Информация о ключе</param>
        public static int GetKeyInfoFile(string privateKeyFile,
        string password, out byte[] privKeyInfo)
        {
            var ret = GetKeyInfoFileInternal(privateKeyFile, password, out privKeyInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Возвращает информацию о собственном сертификате из указанного контекста ключа
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="certKeyType">Для какого ключа возвращать сертификат (ATTR_TYPE_PRIV_SIGN_KEY или ATTR_TYPE_PRIV_KEP_KEY)</param>
        /// <param name="keyUsage">Тип сертификата (SIGN_KEY_CERT_TYPE или KEP_KEY_CERT_TYPE)</param>
        /// <param name="info">Информация о сертификате</param>
        /// <param name="certificate">Сертификат</param>
        public static int CtxGetOwnCertificate(IntPtr privateKeyContext, int certKeyType,
            int keyUsage, out EU_CERT_INFO_EX info, out byte[] certificate)
        {
            // certKeyType and keyUsage are passed to the helper as given; this method does not
            // check them against the constants named in the docs.
            var ret = CtxGetOwnCertificateInternal(privateKeyContext, certKeyType, keyUsage, out info, out certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Перебирает собственные сертификаты из указанного контекста ключа
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="index">Индекс сертификата</param>
        /// <param name="info">Информация о сертификате</param>
        /// <param name="certificate">Сертификат</param>
        public static int CtxEnumOwnCertificates(IntPtr privateKeyContext,
            int index, out EU_CERT_INFO_EX info, out byte[] certificate)
        {
            // index selects which certificate to read. Every nonzero status is reported, so a loop
            // that steps the index until the call fails also sends that final status to
            // RaiseError.
            var ret = CtxEnumOwnCertificatesInternal(privateKeyContext, index, out info, out certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Перебирает информацию о ключах, хранящихся в ключевом носителе
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="index">Индекс ключа</param>
        /// <param name="info">Информация о ключе</param>
        public static int CtxEnumPrivateKeyInfo(
            IntPtr privateKeyContext, int index,
            out EU_PRIVATE_KEY_INFO info)
        {
            // As with CtxEnumOwnCertificates, a loop that runs until a nonzero status also reports
            // the status of its last call.
            var ret = CtxEnumPrivateKeyInfoInternal(privateKeyContext, index, out info);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет экспорт ключа в контейнер формата PKCS#8 с применением base64 кодирования
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="password">Пароль доступа к ключу</param>
        /// <param name="keyID">Идентификатор ключа который экспортируется; если NULL, экспортируется текущий ключ</param>
        /// <param name="container">Содержимое контейнера PKCS#8</param>
        public static int CtxExportPrivateKeyContainer(IntPtr privateKeyContext,
            string password, string keyID, out byte[] container)
        {
            // container is assigned by the helper on every return. Only a zero status means it
            // holds the exported key.
            var ret = CtxExportPrivateKeyContainerInternal(privateKeyContext, password, keyID, out container);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет экспорт ключа в контейнер формата PFX
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="password">Пароль доступа к ключу</param>
        /// <param name="exportCerts">Флаг, который указывает необходимость добавления в контейнер сертификатов, например, издателей</param>
        /// <param name="trustedKeyIDs">Список флагов доверия(по отношению к экспортируемому ключу); может принимать значение NULL</param>
        /// <param name="keyIDs">Список идентификаторов ключей; если NULL, экспортируются все загруженные ключи</param>
        /// <param name="container">Содержимое контейнера PFX</param>
        public static int CtxExportPrivateKeyPFXContainer(IntPtr privateKeyContext,
            string password, bool exportCerts, bool[] trustedKeyIDs, string[] keyIDs,
            out byte[] container)
        {
            var ret = CtxExportPrivateKeyPFXContainerInternal(privateKeyContext, password, exportCerts, trustedKeyIDs, keyIDs, out container);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет экспорт ключа в файл формата PKCS#8
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="password">Пароль доступа к ключу</param>
        /// <param name="keyID">Идентификатор ключа который экспортируется; если NULL, экспортируется текущий ключ</param>
        /// <param name="fileName">Файл, в который выполняется экспорт</param>
        public static int CtxExportPrivateKeyContainerFile(IntPtr privateKeyContext,
            string password, string keyID, string fileName)
        {
            var ret = CtxExportPrivateKeyContainerFileInternal(privateKeyContext, password, keyID, fileName);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет экспорт ключа в файл формата PKCS#12
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="password">Пароль доступа к ключу</param>
        /// <param name="exportCerts">Флаг, который указывает необходимость добавления в контейнер сертификатов, например, издателей</param>
        /// <param name="trustedKeyIDs">Список флагов доверия(по отношению к экспортируемому ключу); может принимать значение NULL</param>
        /// <param name="keyIDs">Список идентификаторов ключей; если NULL, экспортируются все загруженные ключи</param>
        /// <param name="fileName">Файл, в который выполняется экспорт</param>
        public static int CtxExportPrivateKeyPFXContainerFile(IntPtr privateKeyContext,
            string password, bool exportCerts, bool[] trustedKeyIDs, string[] keyIDs,
            string fileName)
        {
            var ret = CtxExportPrivateKeyPFXContainerFileInternal(privateKeyContext, password, exportCerts, trustedKeyIDs, keyIDs, fileName);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает сертификат по открытому ключу в указанном контексте
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="keyID">Идентификатор ключа, сертификат которого необходимо получить</param>
        /// <param name="info">Информация о сертификате</param>
        /// <param name="certificate">Сертификат</param>
        public static int CtxGetCertificateFromPrivateKey(IntPtr privateKeyContext, string keyID,
            out EU_CERT_INFO_EX info, out byte[] certificate)
        {
            var ret = CtxGetCertificateFromPrivateKeyInternal(privateKeyContext, keyID,out info, out certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет отправку на обработку запросов для подачи/отзыва всех собственных сертификатов указанного типа
        /// </summary>
        /// <param name="requestType">Тип запроса(1 - запрос на подачу всех сертификатов в состоянии ожидания подачи запроса, 2 - запрос на подачу сертификата для каждого запроса в архиве, 3 - запрос на подачу всех сертификатов в текущем хранилище, 4 - запрос на подачу сертификата для каждого в списке из хранилища запросов на сертификат</param>
        /// <param name="revocationReason">Причина отзыва сертификата(от 0 до 7)</param>
        public static int ChangeOwnCertificatesStatus(int requestType, int revocationReason)
        {
            // requestType and revocationReason go to the helper unchanged; the ranges in the docs
            // are not enforced in this method.
            var ret = ChangeOwnCertificatesStatusInternal(requestType, revocationReason);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет отправку на обработку запросов для подачи/отзыва всех собственных сертификатов указанного типа в указанном контексте
        /// </summary>
        /// <param name="privateKeyContext">Указатель контекста ключа</param>
        /// <param name="requestType">Тип запроса(1 - запрос на подачу всех сертификатов в состоянии ожидания подачи запроса, 2 - запрос на подачу сертификата для каждого запроса в архиве, 3 - запрос на подачу всех сертификатов в текущем хранилище, 4 - запрос на подачу сертификата для каждого в списке из хранилища запросов на сертификат</param>
        /// <param name="revocationReason">Причина отзыва сертификата(от 0 до 7)</param>
        public static int CtxChangeOwnCertificatesStatus(IntPtr privateKeyContext,
            int requestType, int revocationReason)
        {
            var ret = CtxChangeOwnCertificatesStatusInternal(privateKeyContext, requestType, revocationReason);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashData(string data, out string hash)
        {
            int ret;
            byte[] hashBinaryValue = null;
            // hash has to be assigned before it can be passed by ref, and out parameters start
            // unassigned, so the call does not compile without this line. It also decides what a
            // caller sees if the helper leaves the value alone: an empty string rather than null.
            // The unused binary slot is null.
            hash = "";
            ret = HashDataInternal(data, null, ref hash,
            ref hashBinaryValue);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashData(string data, out byte[] hash)
        {
            int ret;
            string hashString = null;
            // This assignment is needed for the ref call to compile. If the helper does not
            // replace hash, the caller gets an empty array rather than null. The unused string
            // slot is null.
            hash = new byte[0];
            ret = HashDataInternal(data, null, ref hashString,
            ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashData(byte[] data, out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            // The data goes in the binary slot and the string slot is null. hash starts as an
            // empty array for the ref call below.
            ret = HashDataInternal(null, data, ref hashString,
            ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashData(byte[] data, out string hash)
        {
            int ret;
            byte[] hashBinaryValue = null;
            hash = "";
            // The binary output slot is null, so the result comes back as text. hash is set to an
            // empty string first because a ref argument must be assigned.
            ret = HashDataInternal(null, data, ref hash,
            ref hashBinaryValue);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// Вызывается после <see cref="HashDataBegin"/>
        /// </summary>
        /// <param name="data">Входные данные</param>
        public static int HashDataContinue(string data)
        {
            // No handle links HashDataContinue to the Begin and End calls, so the running hash is
            // kept outside these methods. Calls must come in order, and a second sequence cannot
            // be told apart from one already open. HashDataContinueCtx is the variant that carries
            // a handle.
            var ret = HashDataContinueInternal(data, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// Вызывается после <see cref="HashDataBegin"/>
        /// </summary>
        /// <param name="data">Входные данные</param>
        public static int HashDataContinue(byte[] data)
        {
            var ret = HashDataContinueInternal(null, data);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// Вызывается после <see cref="HashDataContinue(string)"/>
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataEnd(out string hash)
        {
            int ret;
            byte[] hashBinaryValue = null;
            hash = "";
            // Finishing takes no handle, so this closes the sequence opened by the last Begin call
            // without a context. hash is an empty string unless the helper sets it.
            ret = HashDataEndInternal(ref hash, ref hashBinaryValue);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// Вызывается после <see cref="HashDataContinue(string)"/>
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataEnd(out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            // This is the binary twin of the overload above. The string slot is null, and hash is
            // an empty array unless the helper fills it.
            ret = HashDataEndInternal(ref hashString, ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение файла</param>
        public static int HashFile(string fileName, out string hash)
        {
            int ret;
            byte[] hashBinaryValue = null;
            hash = "";
            ret = HashFileInternal(fileName, ref hash, ref hashBinaryValue);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение файла</param>
        public static int HashFile(string fileName, out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            ret = HashFileInternal(fileName, ref hashString, ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="dataString">Входные данные</param>
        /// <param name="dataBinary">Входные данные</param>
        /// <param name="hashString">Хеш-значение данных</param>
        /// <param name="hashBinary">Хеш-значение данных</param>
        public static int HashDataWithParams(byte[] certificate, string dataString,
        byte[] dataBinary, ref string hashString, ref byte[] hashBinary)
        {
            // The caller fills one of dataString or dataBinary and supplies both output slots.
            // Both refs are passed through as given, so whatever the caller put in them is what
            // the helper receives. This is the only HashDataWithParams overload that reports
            // failures through RaiseError.
            var ret = HashDataWithParamsInternal(certificate, dataString,
            dataBinary, ref hashString, ref hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataWithParams(byte[] certificate, string data, out string hash)
        {
            int ret;
            byte[] hashBinary = null;
            hash = "";
            // This overload and the three below it return the status without passing it to
            // RaiseError, unlike the ref overload above and the rest of this class. A caller sees
            // a failure only in the return value, and hash keeps the empty string set above unless
            // the helper assigns it.
            ret = HashDataWithParamsInternal(certificate, data, null, ref hash, ref hashBinary);
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataWithParams(byte[] certificate, string data, out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            // As with the string overload above, no RaiseError is called here, so the caller has
            // to check the status. On failure, hash is the empty array set above unless the helper
            // replaced it.
            ret = HashDataWithParamsInternal(certificate, data, null, ref hashString, ref hash);
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataWithParams(byte[] certificate, byte[] data,
        out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            // The status is returned without RaiseError, the same as in the two overloads above.
            // The data goes in the binary slot and the string slot is null.
            ret = HashDataWithParamsInternal(certificate, null, data,
            ref hashString, ref hash);
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataWithParams(byte[] certificate, byte[] data, out string hash)
        {
            int ret;
            byte[] hashBinary = null;
            hash = "";
            // The status is returned without RaiseError, the same as in the three overloads above.
            // The binary output slot is null, so only the text result comes back.
            ret = HashDataWithParamsInternal(certificate, null, data, ref hash, ref hashBinary);
            return ret;
        }

        /// <summary>
        /// Инициализирует вычисление хеш-значения данных
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        public static int HashDataBeginWithParams(byte[] certificate)
        {
            var ret = HashDataBeginWithParamsInternal(certificate);
            if (ret != 0)
                RaiseError(ret);
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashFileWithParams(byte[] certificate, string fileName,
        ref string hash)
        {
            int ret;
            byte[] hashBinary = null;
            // The incoming value of hash is overwritten before the call. The ref parameter carries
            // only the result back, and anything the caller stored there beforehand is lost. The
            // binary slot is null.
            hash = "";
            ret = HashFileWithParamsInternal(certificate, fileName,
                    ref hash, ref hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashFileWithParams(byte[] certificate, string fileName,
        ref byte[] hash)
        {
            int ret;
            string hashString = null;
            // As in the string overload, the caller's array is replaced with an empty one before
            // the call, so only the helper's output reaches the caller.
            hash = new byte[0];
            ret = HashFileWithParamsInternal(certificate, fileName,
                    ref hashString, ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует вычисление хеш-значения данных в контексте
        /// </summary>
        /// <param name="context">Указатель контекста, возвращаемый при выполнении хеширования</param>
        /// <param name="certificate">Сертификат для получения параметров вычисления хеш-значений</param>
        public static int HashDataBeginWithParamsCtx(byte[] certificate, out IntPtr context)
        {
            // context is set by the helper. It is the handle that HashDataContinueCtx and
            // HashDataEndCtx take, and with it several hashing sequences can run side by side,
            // unlike HashDataContinue and HashDataEnd.
            var ret = HashDataBeginWithParamsCtxInternal(certificate, out context);
            if (ret != 0)
                RaiseError(ret);
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// Вызывается после <see cref="HashDataBeginWithParamsCtxInternal"/>
        /// </summary>
        /// <param name="context">Указатель контекста, возвращаемый при выполнении хеширования</param>
        /// <param name="data">Входные данные</param>
        public static int HashDataContinueCtx(ref IntPtr context, byte[] data)
        {
            // This calls the three-argument HashDataContinueCtx overload, not a helper ending in
            // Internal. The bytes go in the second slot and null goes in the third; the string
            // overload below fills these slots the other way round. context is passed by ref, so
            // if the callee replaces the pointer, the caller's variable holds the new value, and
            // that is the one to pass to HashDataEndCtx.
            var ret = HashDataContinueCtx(ref context, data, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// Вызывается после <see cref="HashDataBeginWithParamsCtxInternal"/>
        /// </summary>
        /// <param name="context">Указатель контекста, возвращаемый при выполнении хеширования</param>
        /// <param name="data">Входные данные</param>
        public static int HashDataContinueCtx(ref IntPtr context, string data)
        {
            // The string goes in the third slot and null in the second, which mirrors the byte[]
            // overload above. Swapping them would hand text to the binary slot.
            var ret = HashDataContinueCtx(ref context, null, data);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// Вызывается после <see cref="HashDataContinueCtx(ref IntPtr, byte[])"/>
        /// </summary>
        /// <param name="context">Указатель контекста, возвращаемый при выполнении хеширования</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataEndCtx(IntPtr context, out byte[] hash)
        {
            int ret;
            string hashString = null;
            hash = new byte[0];
            // HashDataEndCtx takes the context by value. The pointer to pass here is the one the
            // caller's variable holds after the last HashDataContinueCtx, which may have replaced
            // it through ref.
            ret = HashDataEndCtxInternal(context, ref hashString, ref hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// Вызывается после <see cref="HashDataContinueCtx(ref IntPtr, byte[])"/>
        /// </summary>
        /// <param name="context">Указатель контекста, возвращаемый при выполнении хеширования</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int HashDataEndCtx(IntPtr context, out string hash)
        {
            int ret;
            byte[] hashBinary = null;
            hash = "";
            // The binary slot is null, so only the text result comes back. On failure, hash is an
            // empty string unless the helper changed it.
            ret = HashDataEndCtxInternal(context, ref hash, ref hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }
        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashData(IntPtr context,
            int hashAlgo, byte[] certificate,
            string data, out string hash)
        {
            int ret;
            byte[] hashBinary;
            // hash starts as null here, not as an empty string as in HashData. A caller of this
            // overload therefore gets null back when the hashing step fails, because BASE64Encode
            // is never reached.
            hash = null;
            ret = CtxHashDataInternal(context, hashAlgo,
            certificate, data, null, out hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
                // The early return keeps BASE64Encode from running on whatever hashBinary the
                // failed call left behind. It also stops a second status from replacing the first
                // one.
                return ret;
            }
            // The helper yields raw bytes, and the text form is their base64 encoding. For the
            // same context, hashAlgo, certificate and data, this string is the base64 of what the
            // byte[] overload returns. A failure here is reported under its own status, separate
            // from a hashing failure.
            ret = BASE64Encode(hashBinary, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashData(IntPtr context,
            int hashAlgo, byte[] certificate,
            string data, out byte[] hash)
        {
            var ret = CtxHashDataInternal(context, hashAlgo,
            certificate, data, null, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashData(IntPtr context,
            int hashAlgo, byte[] certificate,
            byte[] data, out byte[] hash)
        {
            var ret = CtxHashDataInternal(context, hashAlgo,
            certificate, null, data, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="data">Входные данные</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashData(IntPtr context,
            int hashAlgo, byte[] certificate,
            byte[] data, out string hash)
        {
            int ret;
            byte[] hashBinary;
            // hash starts as null, so a caller sees null when the hashing step fails. This is the
            // binary-input twin of the string-input overload above.
            hash = null;
            ret = CtxHashDataInternal(context, hashAlgo,
            certificate, null, data, out hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
                // The return comes before BASE64Encode so that a failed hash is never encoded, and
                // so that the hashing status is the one the caller gets back.
                return ret;
            }
            // The string result is the base64 of the bytes just computed. A nonzero status from
            // this point on means encoding failed, not hashing.
            ret = BASE64Encode(hashBinary, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение файла</param>
        public static int CtxHashFile(IntPtr context,
            int hashAlgo, byte[] certificate,
            string fileName, out string hash)
        {
            int ret;
            byte[] hashBinary;
            // hash stays null if hashing the file fails, because the encoding step below is
            // skipped.
            hash = null;
            ret = CtxHashFileInternal(context, hashAlgo,
            certificate, fileName, out hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
                // The early exit keeps the file-hash status intact and keeps BASE64Encode away
                // from an unfilled buffer.
                return ret;
            }
            // The text result is the base64 of the file hash bytes, the same value the byte[]
            // CtxHashFile overload would return, encoded.
            ret = BASE64Encode(hashBinary, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение файла
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="hash">Хеш-значение файла</param>
        public static int CtxHashFile(IntPtr context,
            int hashAlgo, byte[] certificate,
            string fileName, out byte[] hash)
        {
            var ret = CtxHashFileInternal(context, hashAlgo,
            certificate, fileName, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует вычисление хеш-значения данных
        /// </summary>
        /// <param name="context">Указатель контекста функций для работы с ключами</param>
        /// <param name="hashAlgo"> Идентификатор алгоритма хеширования</param>
        /// <param name="certificate">Сертификат</param>
        public static int CtxHashDataBegin(IntPtr context,
            int hashAlgo, byte[] certificate,
            out IntPtr hashContext)
        {
            // hashContext is the handle that CtxHashDataContinue and CtxHashDataEnd take and that
            // CtxFreeHash releases. The caller owns it from this point on.
            var ret = CtxHashDataBeginInternal(context, hashAlgo,
            certificate, out hashContext);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="hashContext">Указатель контекста задачи</param>
        /// <param name="data">Входные данные</param>
        public static int CtxHashDataContinue(IntPtr hashContext, string data)
        {
            // The handle is passed by value here, unlike HashDataContinueCtx, so this call cannot
            // replace it.
            var ret = CtxHashDataContinueInternal(hashContext, data, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет хеш-значение данных
        /// </summary>
        /// <param name="hashContext">Указатель контекста задачи</param>
        /// <param name="data">Входные данные</param>
        public static int CtxHashDataContinue(IntPtr hashContext, byte[] data)
        {
            var ret = CtxHashDataContinueInternal(hashContext, null, data);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// </summary>
        /// <param name="hashContext">Указатель контекста задачи</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashDataEnd(IntPtr hashContext, out string hash)
        {
            int ret;
            byte[] hashBinary;
            // hash stays null if finishing the hash fails, because encoding is skipped.
            hash = null;
            ret = CtxHashDataEndInternal(hashContext, out hashBinary);
            if (ret != 0)
            {
                RaiseError(ret);
                // The early exit returns the status of CtxHashDataEndInternal, not an encoding
                // status.
                return ret;
            }
            // The text result is the base64 of the bytes produced by the End call.
            ret = BASE64Encode(hashBinary, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает хеш-значение данных
        /// </summary>
        /// <param name="hashContext">Указатель контекста задачи</param>
        /// <param name="hash">Хеш-значение данных</param>
        public static int CtxHashDataEnd(IntPtr hashContext, out byte[] hash)
        {
            // The result comes back as raw bytes. The string overload above encodes these same
            // bytes to base64.
            var ret = CtxHashDataEndInternal(hashContext, out hash);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Освобождает указатель задачи на вычисление хеш-значения данных
        /// </summary>
        /// <param name="hashContext">Указатель контекста задачи</param>
        public static void CtxFreeHash(IntPtr hashContext)
        {
            // EUCtxFreeHash is declared as returning IntPtr, and it is narrowed to int here so it
            // can go through the same nonzero test as every other status in this class. This
            // method returns void, so the RaiseError call is the caller's only sign that the
            // release failed. The handle passed in is the one that CtxHashDataBegin hands out.
            var ret = (int)EUCtxFreeHash(hashContext);
            if (ret != 0)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Отображает информацию о подписчике
        /// </summary>
        /// <param name="signInfo">Информация о подписчике</param>
        public static void ShowSignInfo(EU_SIGN_INFO signInfo)
        {
            // This method returns void, so the status reaches only RaiseError.
            var ret = ShowSignInfoInternal(signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Освобождает память, выделенную под хранения информации о подписчике в <see cref="EU_SIGN_INFO"/>
        /// </summary>
        /// <param name="signInfo">Информация о подписчике</param>
        public static void FreeSignInfo(ref EU_SIGN_INFO signInfo)
        {
            // new IntPtr() is a zero pointer. CtxFreeSignInfo passes its context in this same
            // slot, so the zero value is the only thing that separates this variant from the
            // context variant.
            var ret = FreeSignInfoInternal(ref signInfo, new IntPtr());
            if (ret != 0)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Освобождает память, выделенную под хранения информации о подписчике в <see cref="EU_SIGN_INFO"/>
        /// </summary>
        /// <param name="context">Указатель функций ЭЦП</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static void CtxFreeSignInfo(IntPtr context, ref EU_SIGN_INFO signInfo)
        {
            // The caller's context goes in the slot that FreeSignInfo fills with a zero pointer.
            // signInfo is passed by ref, so the helper can change the caller's struct.
            var ret = FreeSignInfoInternal(ref signInfo, context);
            if (ret != 0)
            {
                RaiseError(ret);
            }
        }

        /// <summary>
        /// Выполняет проверку, содержат ли данные ЭЦП
        /// </summary>
        /// <param name="data">Данные, которые необходимо проверить</param>
        /// <returns></returns>
        public static bool IsSignedData(byte[] data)
        {
            int ret;
            bool b;
            // The status never leaves this method; only RaiseError sees it. The returned flag is
            // whatever the helper assigned to its out parameter, so the return value alone cannot
            // tell a failed check apart from unsigned data.
            ret = IsSignedDataInternal(data, out b);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return b;
        }

        /// <summary>
        /// Выполняет проверку, содержит ли указанный файл ЭЦП
        /// </summary>
        /// <param name="fileName">Имя файла, который необходимо проверить</param>
        /// <returns></returns>
        public static bool IsSignedFile(string fileName)
        {
            int ret;
            bool res;
            // As in IsSignedData, the status goes only to RaiseError. The returned flag is what
            // the helper put in res, even when the check failed.
            ret = IsSignedFileInternal(fileName, out res);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return res;
        }

        /// <summary>
        /// Получает количество подписей на ЭЦП-подписаных данных
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="count">Количество подписей на ЭЦП-подписаных данных</param>
        public static int GetSignsCount(string sign, out int count)
        {
            // The string slot is filled and the binary slot is null. The byte[] overload below
            // fills them the other way round.
            var ret = GetSignsCountInternal(sign, null, out count);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает количество подписей на ЭЦП-подписаных данных
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="count">Количество подписей на ЭЦП-подписаных данных</param>
        public static int GetSignsCount(byte[] sign, out int count)
        {
            var ret = GetSignsCountInternal(null, sign, out count);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о подписчике из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о подписчике которой необходимо получить</param>
        /// <param name="signString">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="signBinary">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="info">Информация о сертификате подписчика</param>
        /// <param name="certificate">Сертификат подписчика</param>
        public static int GetSignerInfo(int signIndex, string signString,
        byte[] signBinary, out EU_CERT_INFO_EX info, ref byte[] certificate)
        {
            // certificate is passed by ref, so the caller's array goes in and the helper may
            // replace it. The caller fills one of signString or signBinary.
            var ret = GetSignerInfoInternal(signIndex, signString,
            signBinary, out info, ref certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о подписчике из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о подписчике которой необходимо получить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="info">Информация о сертификате подписчика</param>
        /// <param name="certificate">Сертификат подписчика</param>
        public static int GetSignerInfo(int signIndex, string sign, out EU_CERT_INFO_EX info,
            ref byte[] certificate)
        {
            // The signature goes in the text slot and the binary slot is null.
            var ret = GetSignerInfoInternal(signIndex, sign, null, out info,
            ref certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о подписчике из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о подписчике которой необходимо получить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="info">Информация о сертификате подписчика</param>
        /// <param name="certificate">Сертификат подписчика</param>
        public static int GetSignerInfo(int signIndex, byte[] sign, out EU_CERT_INFO_EX info,
            ref byte[] certificate)
        {
            var ret = GetSignerInfoInternal(signIndex, null, sign, out info,
            ref certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о штампе времени из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о штампе времени которой необходимо получить</param>
        /// <param name="signString">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="signBinary">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="info">Информация о штампе времени</param>
        public static int GetSignTimeInfo(int signIndex, string signString,
        byte[] signBinary, out EU_TIME_INFO info)
        {
            // The caller fills one of signString or signBinary. The two overloads below each fill
            // one and set the other to null.
            var ret = GetSignTimeInfoInternal(signIndex, signString, signBinary, out info);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о штампе времени из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о штампе времени которой необходимо получить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="info">Информация о штампе времени</param>
        public static int GetSignTimeInfo(int signIndex, string sign, out EU_TIME_INFO info)
        {
            var ret = GetSignTimeInfoInternal(signIndex, sign, null, out info);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о штампе времени из ЭЦП-подписаных данных
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о штампе времени которой необходимо получить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="info">Информация о штампе времени</param>
        public static int GetSignTimeInfo(int signIndex, byte[] sign, out EU_TIME_INFO info)
        {
            var ret = GetSignTimeInfoInternal(signIndex, null, sign, out info);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает количество подписей в файле
        /// </summary>
        /// <param name="fileNameWithSign">Файл с ЭЦП подписью данных</param>
        /// <param name="count">Количество подписей</param>
        public static int GetFileSignsCount(string fileNameWithSign, out int count)
        {
            var ret = GetFileSignsCountInternal(fileNameWithSign, out count);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о подписчике из подписи файла
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о подписчике которой необходимо получить</param>
        /// <param name="fileNameWithSign">Файл с ЭЦП подписью данных</param>
        /// <param name="info">Информация о сертификате подписчика</param>
        /// <param name="certificate">Сертификат подписчика</param>
        public static int GetFileSignerInfo(int signIndex, string fileNameWithSign,
        out EU_CERT_INFO_EX info, ref byte[] certificate)
        {
            var ret = GetFileSignerInfoInternal(signIndex, fileNameWithSign, out info, ref certificate);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Получает информацию о штампе времени из подписи файла
        /// </summary>
        /// <param name="signIndex">Индекс подписи, информацию о штампе времени которой необходимо получить</param>
        /// <param name="fileNameWithSign">Файл с ЭЦП подписью данных</param>
        /// <param name="info">Информация о штампе времени</param>
        public static int GetFileSignTimeInfo(int signIndex, string fileNameWithSign,
            out EU_TIME_INFO info)
        {
            var ret = GetFileSignTimeInfoInternal(signIndex, fileNameWithSign, out info);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="data">Данные, которые необходимо подписать</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        public static int SignData(string data, out string sign)
        {
            int ret;
            byte[] signBinary = null;
            sign = "";
            // The data is text and the binary output slot is null, so the signature comes back as
            // text.
            ret = SignDataInternal(data, null, ref sign, ref signBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="data">Данные, которые необходимо подписат</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int SignData(string data, out byte[] sign)
        {
            int ret;
            string signString = null;
            sign = new byte[0];
            ret = SignDataInternal(data, null, ref signString,
            ref sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="data">Данные, которые необходимо подписат</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int SignData(byte[] data, out byte[] sign)
        {
            int ret;
            string signString = null;
            sign = new byte[0];
            ret = SignDataInternal(null, data, ref signString, ref sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="data">Данные, которые необходимо подписат</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        public static int SignData(byte[] data, out string sign)
        {
            int ret;
            byte[] signBinary = null;
            sign = "";
            ret = SignDataInternal(null, data, ref sign, ref signBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyData(string data, string sign, out EU_SIGN_INFO signInfo)
        {
            // The slot order is data text, data bytes, signature text, signature bytes. Each
            // VerifyData overload fills one slot of each pair and sets the other to null. signInfo
            // is the struct that FreeSignInfo releases.
            var ret = VerifyDataInternal(data, null, sign, null, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyData(string data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            // Text data with a binary signature: the second and third slots are null.
            var ret = VerifyDataInternal(data, null, null, sign, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyData(byte[] data, byte[] sign, out EU_SIGN_INFO signInfo)
        {
            // Binary data with a binary signature: both text slots are null.
            var ret = VerifyDataInternal(null, data, null, sign, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyData(byte[] data, string sign, out EU_SIGN_INFO signInfo)
        {
            // Binary data with a text signature: the data text slot and the signature bytes slot
            // are null.
            var ret = VerifyDataInternal(null, data, sign, null, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataOnTimeEx(
           string data,
           int signIndex,
           string sign,
           string onTime,
           bool offline,
           bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // The slot order is data text, data bytes, signIndex, signature text, signature bytes,
            // then onTime, offline and noCRL. The four overloads differ only in which slot of each
            // pair is null.
            var ret = VerifyDataOnTimeExInternal(data, null, signIndex,
            sign, null, onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataOnTimeEx(
            string data,
            int signIndex,
            byte[] sign,
            string onTime,
            bool offline,
            bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // Text data with a binary signature: the data bytes slot and the signature text slot
            // are null.
            var ret = VerifyDataOnTimeExInternal(data, null, signIndex, null,
            sign, onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataOnTimeEx(
            byte[] data,
            int signIndex,
            byte[] sign,
            string onTime,
            bool offline,
            bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // Binary data with a binary signature: both text slots are null.
            var ret = VerifyDataOnTimeExInternal(null, data, signIndex, null,
            sign, onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП под данными
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataOnTimeEx(
            byte[] data,
            int signIndex,
            string sign,
            string onTime,
            bool offline,
            bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // Binary data with a text signature: the data text slot and the signature bytes slot
            // are null.
            var ret = VerifyDataOnTimeExInternal(null, data, signIndex,
            sign, null, onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// Вызывается после <see cref="SignDataBegin"/>
        /// </summary>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        public static int SignDataContinue(string data)
        {
            // As with hashing, there is no handle, so this adds to the signing sequence opened
            // earlier. The matching SignDataEnd produces the signature.
            var ret = SignDataContinueInternal(data, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// Вызывается после <see cref="SignDataBegin"/>
        /// </summary>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        public static int SignDataContinue(byte[] data)
        {
            var ret = SignDataContinueInternal(null, data);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// Вызывается после <see cref="SignDataContinue(string)"/>
        /// или <see cref="SignDataContinue(byte[])"/>
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        public static int SignDataEnd(out string sign)
        {
            int ret;
            byte[] signBinary = null;
            sign = "";
            // The binary slot is null, so the signature comes back as text. sign is an empty
            // string unless the helper sets it.
            ret = SignDataEndInternal(ref sign, ref signBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// Вызывается после <see cref="SignDataContinue(string)"/>
        /// или <see cref="SignDataContinue(byte[])"/>
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int SignDataEnd(out byte[] sign)
        {
            int ret;
            string signString = null;
            sign = new byte[0];
            // The string slot is null, so the signature comes back as bytes.
            ret = SignDataEndInternal(ref signString, ref sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует проверку ЭЦП под данными, которые будут определены в процессе проверки
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        public static int VerifyDataBegin(string sign)
        {
            // No handle links VerifyDataBegin, VerifyDataContinue and VerifyDataEnd, so the
            // pending verification is held outside these calls. They must run in that order, and
            // two sequences open at the same time cannot be told apart.
            var ret = VerifyDataBeginInternal(sign, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует проверку ЭЦП под данными, которые будут определены в процессе проверки
        /// </summary>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int VerifyDataBegin(byte[] sign)
        {
            var ret = VerifyDataBeginInternal(null, sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует проверку ЭЦП данных на заданное время с использованием указанных сертификатов и списков отозванных сертификатов
        /// </summary>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        public static int VerifyDataOnTimeBeginEx(
            int signIndex,
            string sign,
            string onTime,
            bool offline,
            bool noCRL)
        {
            // This opens a sequence without a handle, like VerifyDataBegin. The data follows
            // through VerifyDataContinue, and VerifyDataEnd returns the result.
            var ret = VerifyDataOnTimeBeginExInternal(signIndex, sign, null,
            onTime, offline, noCRL);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Инициализирует проверку ЭЦП данных на заданное время с использованием указанных сертификатов и списков отозванных сертификатов
        /// </summary>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг offline-проверки подписи</param>
        /// <param name="noCRL">Флаг отказа от использования СОС</param>
        public static int VerifyDataOnTimeBeginEx(
            int signIndex,
            byte[] sign,
            string onTime,
            bool offline,
            bool noCRL)
        {
            // The signature goes in the binary slot and the text slot is null.
            var ret = VerifyDataOnTimeBeginExInternal(signIndex, null, sign,
            onTime, offline, noCRL);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Обновляет информацию о проверяемых данных
        /// Вызывается после <see cref="VerifyDataOnTimeBeginEx(int, string, string, bool, bool)"/> или <see cref="VerifyDataBegin(string)"/>
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        public static int VerifyDataContinue(string data)
        {
            // The data may be supplied over several calls, each passing text or bytes. Each call
            // adds to the verification that the last Begin call opened.
            var ret = VerifyDataContinueInternal(data, null);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Обновляет информацию о проверяемых данных
        /// Вызывается после <see cref="VerifyDataOnTimeBeginEx(int, string, string, bool, bool)"/> или <see cref="VerifyDataBegin(string)"/>
        /// </summary>
        /// <param name="data">Данные, под которыми необходимо проверить ЭЦП</param>
        public static int VerifyDataContinue(byte[] data)
        {
            var ret = VerifyDataContinueInternal(null, data);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Проверяет ЭЦП данных
        /// Вызывается после <see cref="VerifyDataOnTimeBeginEx(int, string, string, bool, bool)"/> или <see cref="VerifyDataBegin(string)"/>
        /// </summary>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataEnd(out EU_SIGN_INFO signInfo)
        {
            // This closes the sequence. signInfo is the struct type whose memory FreeSignInfo and
            // CtxFreeSignInfo release.
            var ret = VerifyDataEndInternal(out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП файла
        /// </summary>
        /// <param name="fileName">Файл, для которого необходимо выполнить ЭЦП</param>
        /// <param name="fileNameWithSign">Файл, в который необходимо записать ЭЦП</param>
        /// <param name="externalSign">Флаг детачированной подписи файла</param>
        public static int SignFile(string fileName, string fileNameWithSign, bool externalSign)
        {
            // The source file comes first and the output file second. VerifyFile takes its two
            // file names the other way round.
            var ret = SignFileInternal(fileName, fileNameWithSign, externalSign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП файла
        /// </summary>
        /// <param name="fileNameWithSign">Файл со ЭЦП над файлом</param>
        /// <param name="fileName">Файл, ЭЦП для которого необходимо проверить</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyFile(string fileNameWithSign, string fileName,
        out EU_SIGN_INFO signInfo)
        {
            // The signature file comes first and the signed file second, which is the reverse of
            // SignFile, where the source file comes first. Both are strings, so swapping them
            // still compiles.
            var ret = VerifyFileInternal(fileNameWithSign, fileName, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП файла
        /// </summary>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="fileNameWithSign">Файл со ЭЦП над файлом</param>
        /// <param name="fileName">Файл, ЭЦП для которого необходимо проверить</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyFileOnTimeEx(
            int signIndex,
            string fileNameWithSign,
            string fileName,
            string onTime,
            bool offline,
            bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // The order is the same as in VerifyFile: the signature file, then the signed file.
            // signIndex picks which signature in the file is checked.
            var ret = VerifyFileOnTimeExInternal(signIndex, fileNameWithSign, fileName,
            onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }



        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="appendCert">Флаг, указывающий, следует ли присоединять к подписанным данным сертификат подписчика</param>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде строки</param>
        public static int SignDataInternal(bool appendCert, string data, out string signedData)
        {
            int ret;
            byte[] signedDataBinary = null;
            signedData = "";
            // The public method named SignDataInternal forwards to SignDataInternalInternal and
            // passes appendCert through unchanged. The binary output slot is null.
            ret = SignDataInternalInternal(appendCert, data, null,
            ref signedData, ref signedDataBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="appendCert">Флаг, указывающий, следует ли присоединять к подписанным данным сертификат подписчика</param>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int SignDataInternal(bool appendCert, string data,
        out byte[] signedData)
        {
            int ret;
            string signedDataString = null;
            signedData = new byte[0];
            // The data goes in the text slot and the binary slot is null. The signed result comes
            // back as bytes.
            ret = SignDataInternalInternal(appendCert, data, null,
            ref signedDataString, ref signedData);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="appendCert">Флаг, указывающий, следует ли присоединять к подписанным данным сертификат подписчика</param>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде бинарного буфера</param>
        public static int SignDataInternal(bool appendCert, byte[] data, out byte[] signedData)
        {
            int ret;
            string signString = null;
            signedData = new byte[0];
            // The data goes in the binary slot and the signed result comes back as bytes.
            ret = SignDataInternalInternal(appendCert, null, data, ref signString,
            ref signedData);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет ЭЦП данных
        /// </summary>
        /// <param name="appendCert">Флаг, указывающий, следует ли присоединять к подписанным данным сертификат подписчика</param>
        /// <param name="data">Данные, для которых нужно выполнить ЭЦП</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде строки</param>
        public static int SignDataInternal(bool appendCert, byte[] data, out string signedData)
        {
            int ret;
            // In this overload the unused binary slot starts as an empty array. The other
            // SignDataInternal overloads, and the signing methods above, pass null for the slot
            // they do not use.
            byte[] signStringBinary = new byte[0];
            signedData = "";
            ret = SignDataInternalInternal(appendCert, null, data, ref signedData,
            ref signStringBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под данными
        /// </summary>
        /// <param name="signedData">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="data">Данные, которые подписаны</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataInternal(string signedData, out byte[] data,
        out EU_SIGN_INFO signInfo)
        {
            // The signed data is the only input here, and the data comes back out of it through
            // the out parameter. This is unlike VerifyData, where the caller supplies the data
            // being checked.
            var ret = VerifyDataInternalInternal(signedData, null, out data, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под данными
        /// </summary>
        /// <param name="signedData">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="data">Данные, которые подписаны</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataInternal(byte[] signedData, out byte[] data,
        out EU_SIGN_INFO signInfo)
        {
            // This is the binary twin of the overload above. Its string slot is null, and data is
            // filled from signedData.
            var ret = VerifyDataInternalInternal(null, signedData, out data, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под данными на заданное время с использованием указанных сертификатов и списков отозванных сертификатов
        /// </summary>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде строки</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="data">Данные, которые подписаны</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataInternalOnTimeEx(
            int signIndex,
            string signedData,
            string onTime,
            bool offline,
            bool noCRL,
            out byte[] data,
            out EU_SIGN_INFO signInfo)
        {
            // The data is taken from signedData, as in VerifyDataInternal. The text signature goes
            // in the first of the two signature slots.
            var ret = VerifyDataInternalOnTimeExInternal(signIndex, signedData, null,
            onTime, offline, noCRL, out data, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под данными на заданное время с использованием указанных сертификатов и списков отозванных сертификатов
        /// </summary>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="signedData">ЭЦП-подписаные данные в виде бинарного буфера</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="data">Данные, которые подписаны</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyDataInternalOnTimeEx(
            int signIndex,
            byte[] signedData,
            string onTime,
            bool offline,
            bool noCRL,
            out byte[] data,
            out EU_SIGN_INFO signInfo)
        {
            // The signed data goes in the binary slot and the text slot is null.
            var ret = VerifyDataInternalOnTimeExInternal(signIndex, null, signedData,
            onTime, offline, noCRL, out data, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет ЭЦП для хеш-значения
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        public static int SignHash(string hash, out string sign)
        {
            int ret;
            byte[] signBinary = null;
            sign = "";
            // The hash goes in the text slot and the binary output slot is null.
            ret = SignHashInternal(hash, null, ref sign, ref signBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет ЭЦП для хеш-значения
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        public static int SignHash(string hash, out byte[] sign)
        {
            int ret;
            string signString = null;
            sign = new byte[0];
            // The hash is text and the signature comes back as bytes.
            ret = SignHashInternal(hash, null, ref signString, ref sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет ЭЦП для хеш-значения
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        public static int SignHash(byte[] hash, out byte[] sign)
        {
            int ret;
            string signString = null;
            sign = new byte[0];
            // The hash goes in the binary slot and the signature comes back as bytes.
            ret = SignHashInternal(null, hash, ref signString, ref sign);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Вычисляет ЭЦП для хеш-значения
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        public static int SignHash(byte[] hash, out string sign)
        {
            int ret;
            byte[] signBinary = null;
            sign = "";
            // The hash goes in the binary slot and the signature comes back as text.
            ret = SignHashInternal(null, hash, ref sign, ref signBinary);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под хеш-значением
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyHash(string hash, string sign,
        out EU_SIGN_INFO signInfo)
        {
            // The slot order is hash text, hash bytes, signature text, signature bytes. Each
            // overload fills one slot of each pair.
            var ret = VerifyHashInternal(hash, null, sign, null, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под хеш-значением
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyHash(string hash, byte[] sign,
        out EU_SIGN_INFO signInfo)
        {
            var ret = VerifyHashInternal(hash, null, null, sign, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под хеш-значением
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyHash(byte[] hash, byte[] sign,
        out EU_SIGN_INFO signInfo)
        {
            var ret = VerifyHashInternal(null, hash, null, sign, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под хеш-значением
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyHash(byte[] hash, string sign,
        out EU_SIGN_INFO signInfo)
        {
            var ret = VerifyHashInternal(null, hash, sign, null, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }

        /// <summary>
        /// Выполняет проверку ЭЦП под хеш-значением
        /// </summary>
        /// <param name="hash">Хеш-значение данных</param>
        /// <param name="signIndex">Индекс подписи, которую нужно проверить</param>
        /// <param name="sign">ЭЦП хеш-значения данных</param>
        /// <param name="onTime">Дата, на которую нужно выполнить проверку подписи</param>
        /// <param name="offline">Флаг проверки подписи(0 - online проверка - выполнить построение цепочек, выполнить проверку статусов сертификатов, выполнять проверка статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов, 1 - offline проверка - выполнить построение цепочек, не выполнять проверку статусов сертификатов, не выполнять проверку статусов с применением OCSP- и TSP-серверов, выполнить проверку СОС, не выполнять проверка СОС-запросов с применением OCSP- и TSP-серверов)</param>
        /// <param name="noCRL">Флаг использование СОС(если используется обработка событий, то библиотека сама уточняет необходимость использования СОС для каждого конкретного случая; поэтому, данный параметр применяется в основном только для отказа от загрузки СОС)</param>
        /// <param name="signInfo">Информация о подписчике</param>
        public static int VerifyHashOnTimeEx(
            string hash,
            int signIndex,
            string sign,
            string onTime,
            bool offline,
            bool noCRL,
        out EU_SIGN_INFO signInfo)
        {
            // The slots are laid out as in VerifyDataOnTimeExInternal: hash text, hash bytes,
            // signIndex, signature text, signature bytes, then onTime, offline and noCRL.
            var ret = VerifyHashOnTimeExInternal(hash, null, signIndex,
            sign, null, onTime, offline, noCRL, out signInfo);
            if (ret != 0)
            {
                RaiseError(ret);
            }
            return ret;
        }
    }
}
