using System;
using Newtonsoft.Json;

namespace Common.EUSignDroid
{
	using Result = Int32;

	/// <summary>
	/// Клас, що інкапсулює функції бібліотеки EUSignCP.
	/// </summary>
	public partial class IEUSignCP
	{
		/// <summary>
		/// Зашифровує дані для вказаних отримувачів (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровуються дані.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="dataString">Рядок з даними, що зашифровуються.</param>
		/// <param name="dataBinary">Масив байт з даними, що зашифровуються.</param>
		/// <param name="envelopedDataString">Рядок з зашифрованими даними.</param>
		/// <param name="envelopedDataBinary">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, ref string dataString, ref byte[] dataBinary, ref string envelopedDataString, ref byte[] envelopedDataBinary)
		{
			// This general form passes both data slots through. The caller is expected to fill one
			// and leave the other null, as the narrower overloads do.
			Result res = EnvelopDataToRecipientsRSAInternal(algo, recipientCerts, signData, dataString, dataBinary, ref envelopedDataString, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує рядок для вказаних отримувачів з форматуванням (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровуються дані.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок з даними, що зашифровуються.</param>
		/// <param name="envelopedData">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, string data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// In the string-output overloads, the input goes in the string or binary slot and the
			// other slot is null. The internal call picks the output form by which ref buffer the
			// caller wants. envelopedData starts as an empty string.
			res = EnvelopDataToRecipientsRSAInternal(algo, recipientCerts, signData, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує рядок для вказаних отримувачів з форматуванням (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровуються дані.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок з даними, що зашифровуються.</param>
		/// <param name="envelopedData">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, string data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			// This overload returns binary output. The string output is a null placeholder and the
			// byte array starts empty.
			res = EnvelopDataToRecipientsRSAInternal(algo, recipientCerts, signData, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує масив байт для вказаних отримувачів з форматуванням (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровуються дані.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт з даними, що зашифровуються.</param>
		/// <param name="envelopedData">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, byte[] data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			// The byte input goes in the binary slot with the string slot null. The output is
			// binary.
			res = EnvelopDataToRecipientsRSAInternal(algo, recipientCerts, signData, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує масив байт для вказаних отримувачів з форматуванням (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровуються дані.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт з даними, що зашифровуються.</param>
		/// <param name="envelopedData">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, byte[] data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// The byte input goes in the binary slot, and the output is written to the string.
			res = EnvelopDataToRecipientsRSAInternal(algo, recipientCerts, signData, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує файл для вказаних отримувачів з форматуванням.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровується файл.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="envelopedFileName">Ім'я зашифрованого файлу.</param>
		public static Result EnvelopFileToRecipients(byte[][] recipientCerts, bool signData, string fileName, string envelopedFileName)
		{
			Result res = EnvelopFileToRecipientsInternal(recipientCerts, signData, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує файл для вказаних отримувачів з форматуванням (алгоритм шифрування RSA).
		/// </summary>
		/// <param name="algo">Алгоритм зашифрування даних.</param>
		/// <param name="recipientCerts">Сертифікати отримувачів, для яких зашифровується файл.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="envelopedFileName">Ім'я зашифрованого файлу.</param>
		public static Result EnvelopFileToRecipientsRSA(EU_CONTENT_ENC_ALGO_TYPE algo, byte[][] recipientCerts, bool signData, string fileName, string envelopedFileName)
		{
			Result res = EnvelopFileToRecipientsRSAInternal(algo, recipientCerts, signData, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок даних для отримувачів: за сертифікатами вказаних видавців та серійних номерів у вигляді рядків 
		/// в hex-форматі. Здійснюється зашифрування із динамічним ключем.
		/// </summary>
		/// <param name="recipientsCertIssuer">Рядки, що містять видавців сертифікатів отримувачів.</param>
		/// <param name="recipientsCertSerial">Рядки, що містять серійні номери сертифікатів отримувачів в hex-форматі.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Рядок даних, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataExWithDynamicKey(string[] recipientsCertIssuer, string[] recipientsCertSerial, bool signData, bool appendCert, string data, out string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// The dynamic-key forms pair recipientsCertIssuer[i] with recipientsCertSerial[i]. The
			// two arrays describe the same recipients index by index.
			res = EnvelopDataExWithDynamicKeyInternal(recipientsCertIssuer, recipientsCertSerial, signData, appendCert, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок даних для отримувачів: за сертифікатами вказаних видавців та серійних номерів у вигляді рядків 
		/// в hex-форматі. Здійснюється зашифрування із динамічним ключем, формат зашифрованих даних - бінарний.
		/// </summary>
		/// <param name="recipientsCertIssuer">Рядки, що містять видавців сертифікатів отримувачів.</param>
		/// <param name="recipientsCertSerial">Рядки, що містять серійні номери сертифікатів отримувачів в hex-форматі.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Рядок даних, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataExWithDynamicKey(string[] recipientsCertIssuer, string[] recipientsCertSerial, bool signData, bool appendCert, string data, out byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			// Binary output for string input. The string output slot is a null placeholder.
			res = EnvelopDataExWithDynamicKeyInternal(recipientsCertIssuer, recipientsCertSerial, signData, appendCert, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт даних для отримувачів: за сертифікатами вказаних видавців та серійних номерів у вигляді рядків 
		/// в hex-форматі. Здійснюється зашифрування із динамічним ключем, формат зашифрованих даних - бінарний.
		/// </summary>
		/// <param name="recipientsCertIssuer">Рядки, що містять видавців сертифікатів отримувачів.</param>
		/// <param name="recipientsCertSerial">Рядки, що містять серійні номери сертифікатів отримувачів в hex-форматі.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Масив байт даних, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataExWithDynamicKey(string[] recipientsCertIssuer, string[] recipientsCertSerial, bool signData, bool appendCert, byte[] data, out byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			// Byte input with byte output.
			res = EnvelopDataExWithDynamicKeyInternal(recipientsCertIssuer, recipientsCertSerial, signData, appendCert, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт даних для отримувачів: за сертифікатами вказаних видавців та серійних номерів у вигляді рядків 
		/// в hex-форматі. Здійснюється зашифрування із динамічним ключем, формат зашифрованих даних - рядок.
		/// </summary>
		/// <param name="recipientsCertIssuer">Рядки, що містять видавців сертифікатів отримувачів.</param>
		/// <param name="recipientsCertSerial">Рядки, що містять серійні номери сертифікатів отримувачів в hex-форматі.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Масив байт даних, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataExWithDynamicKey(string[] recipientsCertIssuer, string[] recipientsCertSerial, bool signData, bool appendCert, byte[] data, out string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// Byte input with string output.
			res = EnvelopDataExWithDynamicKeyInternal(recipientsCertIssuer, recipientsCertSerial, signData, appendCert, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує файл даних для отримувачів: за сертифікатами вказаних видавців та серійних номерів у вигляді рядків 
		/// в hex-форматі. Здійснюється зашифрування із динамічним ключем.
		/// </summary>
		/// <param name="recipientsCertIssuer">Рядки, що містять видавців сертифікатів отримувачів.</param>
		/// <param name="recipientsCertSerial">Рядки, що містять серійні номери сертифікатів отримувачів в hex-форматі.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="envelopedFileName">Ім'я файлу, що приймає зашифровані дані.</param>
		public static Result EnvelopFileExWithDynamicKey(string[] recipientsCertIssuer, string[] recipientsCertSerial, bool signData, bool appendCert, string fileName, string envelopedFileName)
		{
			Result res = EnvelopFileExWithDynamicKeyInternal(recipientsCertIssuer, recipientsCertSerial, signData, appendCert, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує рядок для вказаних отримувачів із динамічним ключем.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithDynamicKey(byte[][] recipientCerts, bool signData, bool appendCert, string data, out string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// String input with string output. The binary output slot is a null placeholder.
			res = EnvelopDataToRecipientsWithDynamicKeyInternal(recipientCerts, signData, appendCert, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує рядок для вказаних отримувачів із динамічним ключем, формат зашифрованих даних – бінарний. 
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithDynamicKey(byte[][] recipientCerts, bool signData, bool appendCert, string data, out byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsWithDynamicKeyInternal(recipientCerts, signData, appendCert, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує масив байт для вказаних отримувачів із динамічним ключем, формат зашифрованих даних – бінарний.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithDynamicKey(byte[][] recipientCerts, bool signData, bool appendCert, byte[] data, out byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsWithDynamicKeyInternal(recipientCerts, signData, appendCert, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує масив байт для вказаних отримувачів із динамічним ключем, формат зашифрованих даних – рядок.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithDynamicKey(byte[][] recipientCerts, bool signData, bool appendCert, byte[] data, out string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataToRecipientsWithDynamicKeyInternal(recipientCerts, signData, appendCert, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує файл для вказаних отримувачів із динамічним ключем.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="appendCert">Додавати до зашифрованих даних сертифікат відправника або ні.</param>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="envelopedFileName">Ім'я файлу, що заповнюється згенерованими даними.</param>
		public static Result EnvelopFileToRecipientsWithDynamicKey(byte[][] recipientCerts, bool signData, bool appendCert, string fileName, string envelopedFileName)
		{
			Result res = EnvelopFileToRecipientsWithDynamicKeyInternal(recipientCerts, signData, appendCert, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок дані для получателя з відповідними параметрами відправки.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsEx(byte[][] recipientCerts, int recipientAppendType, bool signData, string data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// recipientAppendType is passed to the library unchanged. Its values are defined
			// there.
			res = EnvelopDataToRecipientsExInternal(recipientCerts, recipientAppendType, signData, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок дані для получателя з відповідними параметрами відправки.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsEx(byte[][] recipientCerts, int recipientAppendType, bool signData, string data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsExInternal(recipientCerts, recipientAppendType, signData, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт даних для получателя з відповідними параметрами відправки.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsEx(byte[][] recipientCerts, int recipientAppendType, bool signData, byte[] data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsExInternal(recipientCerts, recipientAppendType, signData, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт дані для получателя з відповідними параметрами відправки.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsEx(byte[][] recipientCerts, int recipientAppendType, bool signData, byte[] data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataToRecipientsExInternal(recipientCerts, recipientAppendType, signData, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує файл дані для получателя або отримувачів з відповідними параметрами відправки.
		/// </summary>
		/// <param name="recipientCerts">Сертифікати отримувачів.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="envelopedFileName">Ім'я файлу, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopFileToRecipientsEx(byte[][] recipientCerts, int recipientAppendType, bool signData, string fileName, string envelopedFileName)
		{
			Result res = EnvelopFileToRecipientsExInternal(recipientCerts, recipientAppendType, signData, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок дані для отримувача – сертифікат отримувача шукається бібліотекою в 
		/// сховищі сертифікатів користувачів.
		/// </summary>
		/// <param name="recipientsOCode">Код ЄДРПОУ отримувача.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithOCode(string recipientsOCode, int recipientAppendType, bool signData, string data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			// The recipient certificate is found by code in the library's store, so no certificate
			// array is passed.
			res = EnvelopDataToRecipientsWithOCodeInternal(recipientsOCode, recipientAppendType, signData, data, null, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує рядок дані для отримувача – сертифікат отримувача шукається бібліотекою в 
		/// сховищі сертифікатів користувачів. Формат зашифрованих даних - бінарний.
		/// </summary>
		/// <param name="recipientsOCode">Код ЄДРПОУ отримувача.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Рядок, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithOCode(string recipientsOCode, int recipientAppendType, bool signData, string data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsWithOCodeInternal(recipientsOCode, recipientAppendType, signData, data, null, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт дані для отримувача – сертифікат отримувача шукається бібліотекою в 
		/// сховищі сертифікатів користувачів. Формат зашифрованих даних - бінарний.
		/// </summary>
		/// <param name="recipientsOCode">Код ЄДРПОУ отримувача.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithOCode(string recipientsOCode, int recipientAppendType, bool signData, byte[] data, ref byte[] envelopedData)
		{
			Result res;
			string envelopedDataString = null;
			envelopedData = new byte[0];
			res = EnvelopDataToRecipientsWithOCodeInternal(recipientsOCode, recipientAppendType, signData, null, data, ref envelopedDataString, ref envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує масив байт дані для отримувача – сертифікат отримувача шукається бібліотекою в 
		/// сховищі сертифікатів користувачів. Формат зашифрованих даних – рядок.
		/// </summary>
		/// <param name="recipientsOCode">Код ЄДРПОУ отримувача.</param>
		/// <param name="recipientAppendType">Параметри відправки для отримувача або отримувачів.</param>
		/// <param name="signData">Підписувати відправлені дані або ні.</param>
		/// <param name="data">Масив байт, що зашифровується.</param>
		/// <param name="envelopedData">Рядок, що приймає зашифровані дані.</param>
		/// <returns></returns>
		public static Result EnvelopDataToRecipientsWithOCode(string recipientsOCode, int recipientAppendType, bool signData, byte[] data, ref string envelopedData)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			envelopedData = "";
			res = EnvelopDataToRecipientsWithOCodeInternal(recipientsOCode, recipientAppendType, signData, null, data, ref envelopedData, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані.
		/// </summary>
		/// <param name="dataString">Рядок з даними, що зашифровуються.</param>
		/// <param name="dataBinary">Масив байт з даними, що зашифровуються.</param>
		/// <param name="previousEnvelopedString">Рядок з раніше зашифрованими даними.</param>
		/// <param name="previousEnvelopedBinary">Масив байт з раніше зашифрованими даними.</param>
		/// <param name="envelopedDataString">Рядок з зашифрованими даними.</param>
		/// <param name="envelopedDataBinary">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendData(string dataString, byte[] dataBinary, string previousEnvelopedString, byte[] previousEnvelopedBinary, ref string envelopedDataString, ref byte[] envelopedDataBinary)
		{
			// General append form. The caller fills one data slot and the matching
			// previous-envelope slot.
			Result res = EnvelopAppendDataInternal(dataString, dataBinary, previousEnvelopedString, previousEnvelopedBinary, ref envelopedDataString, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані.
		/// </summary>
		/// <param name="data">Рядок з даними, що зашифровуються.</param>
		/// <param name="previousEnveloped">Рядок з раніше зашифрованими даними.</param>
		/// <param name="enveloped">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendData(string data, string previousEnveloped, out string enveloped)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			enveloped = "";
			// String data appended to a string envelope, with both binary slots null.
			res = EnvelopAppendDataInternal(data, null, previousEnveloped, null, ref enveloped, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані.
		/// </summary>
		/// <param name="data">Масив байт з даними, що зашифровуються.</param>
		/// <param name="previousEnveloped">Масив байт з раніше зашифрованими даними.</param>
		/// <param name="enveloped">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendData(byte[] data, byte[] previousEnveloped, out byte[] enveloped)
		{
			Result res;
			string envelopedString = null;
			enveloped = new byte[0];
			// Binary data appended to a binary envelope, with both string slots null.
			res = EnvelopAppendDataInternal(null, data, null, previousEnveloped, ref envelopedString, ref enveloped);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію файлу даних і дописує її в файл з зашифрованими раніше даними.
		/// </summary>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="previousEnvelopedFileName">Ім'я файлу з раніше зашифрованими даними.</param>
		/// <param name="envelopedFileName">Ім'я зашифрованого файлу.</param>
		public static Result EnvelopAppendFile(string fileName, string previousEnvelopedFileName, string envelopedFileName)
		{
			Result res = EnvelopAppendFileInternal(fileName, previousEnvelopedFileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані. З відповідним 
		/// додаванням сертифікату відправника.
		/// </summary>
		/// <param name="dataString">Рядок з даними, що зашифровуються.</param>
		/// <param name="dataBinary">Масив байт з даними, що зашифровуються.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="previousEnvelopedString">Рядок з раніше зашифрованими даними.</param>
		/// <param name="previousEnvelopedBinary">Масив байт з раніше зашифрованими даними.</param>
		/// <param name="envelopedDataString">Рядок з зашифрованими даними.</param>
		/// <param name="envelopedDataBinary">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendDataEx(string dataString, byte[] dataBinary, byte[] senderCert, string previousEnvelopedString, byte[] previousEnvelopedBinary, ref string envelopedDataString, ref byte[] envelopedDataBinary)
		{
			// Like EnvelopAppendData, but also passes senderCert.
			Result res = EnvelopAppendDataExInternal(dataString, dataBinary, senderCert, previousEnvelopedString, previousEnvelopedBinary, ref envelopedDataString, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані. З відповідним 
		/// додаванням сертифікату відправника.
		/// </summary>
		/// <param name="data">Рядок з даними, що зашифровуються.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="previousEnveloped">Рядок з раніше зашифрованими даними.</param>
		/// <param name="enveloped">Рядок з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendDataEx(string data, byte[] senderCert, string previousEnveloped, out string enveloped)
		{
			Result res;
			byte[] envelopedDataBinary = null;
			enveloped = "";
			res = EnvelopAppendDataExInternal(data, null, senderCert, previousEnveloped, null, ref enveloped, ref envelopedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію даних і дописує її в зашифровані раніше дані. З відповідним 
		/// додаванням сертифікату відправника.
		/// </summary>
		/// <param name="data">Масив байт з даними, що зашифровуються.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="previousEnveloped">Масив байт з раніше зашифрованими даними.</param>
		/// <param name="enveloped">Масив байт з зашифрованими даними.</param>
		/// <returns></returns>
		public static Result EnvelopAppendDataEx(byte[] data, byte[] senderCert, byte[] previousEnveloped, out byte[] enveloped)
		{
			Result res;
			string envelopedString = null;
			enveloped = new byte[0];
			// This calls the public EnvelopAppendDataEx overload, not the internal function. The
			// cast `null as string` fixes the first argument as the string slot, so the byte data
			// goes in the binary slot and the previous envelope in the binary previous slot. A
			// failure code is therefore raised inside that overload and checked again here.
			res = EnvelopAppendDataEx(null as string, data, senderCert, null, previousEnveloped, ref envelopedString, ref enveloped);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрує додаткову порцію файлу даних і дописує її в файл з зашифрованими раніше даними.
		/// З відповідним додаванням сертифікату відправника.
		/// </summary>
		/// <param name="fileName">Ім'я файлу, що зашифровується.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="previousEnvelopedFileName">Ім'я файлу з раніше зашифрованими даними.</param>
		/// <param name="envelopedFileName">Ім'я зашифрованого файлу.</param>
		public static Result EnvelopAppendFileEx(string fileName, byte[] senderCert, string previousEnvelopedFileName, string envelopedFileName)
		{
			Result res = EnvelopAppendFileExInternal(fileName, senderCert, previousEnvelopedFileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Розшифровує рядок із зашифрованими даними з отриманням інформації про відправника.
		/// </summary>
		/// <param name="envelopedData">Рядок з зашифрованими даними.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="data">Масив байт з розшифрованими даними.</param>
		/// <param name="senderInfo">Дані про відправника.</param>
		public static Result DevelopDataEx(string envelopedData, byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
		{
			// String envelope form; the binary slot is null.
			Result res = DevelopDataExInternal(envelopedData, null, senderCert, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Розшифровує масив байт із зашифрованими даними з отриманням інформації про відправника.
		/// </summary>
		/// <param name="envelopedData">Масив байт з зашифрованими даними.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="data">Масив байт з розшифрованими даними.</param>
		/// <param name="senderInfo">Дані про відправника.</param>
		public static Result DevelopDataEx(byte[] envelopedData, byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
		{
			// Binary envelope form; the string slot is null.
			Result res = DevelopDataExInternal(null, envelopedData, senderCert, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Розшифровує файл із зашифрованими даними з отриманням інформації про відправника.
		/// </summary>
		/// <param name="envelopedFileName">Ім'я файлу з зашифрованими даними.</param>
		/// <param name="senderCert">Сертифікат відправника.</param>
		/// <param name="fileName">Ім'я файлу з розшифрованими даними.</param>
		/// <param name="senderInfo">Дані про відправника.</param>
		public static Result DevelopFileEx(string envelopedFileName, byte[] senderCert, string fileName, out EU_SENDER_INFO senderInfo)
		{
			Result res = DevelopFileExInternal(envelopedFileName, senderCert, fileName, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує дані з використанням пароля.
		/// </summary>
		/// <param name="dataString">Рядок з даними, що зашифровуються.</param>
		/// <param name="dataBinary">Масив байт з даними, що зашифровуються.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="protectedDataString">Рядок із зашифрованими даними.</param>
		/// <param name="protectedDataBinary">Масив байт із зашифрованими даними.</param>
		/// <returns></returns>
		public static Result ProtectDataByPassword(string dataString, byte[] dataBinary, string password, ref string protectedDataString, ref byte[] protectedDataBinary)
		{
			// General password form. One input slot is filled and the result is written to
			// whichever output the caller keeps.
			Result res = ProtectDataByPasswordInternal(dataString, dataBinary, password, ref protectedDataString, ref protectedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує дані з використанням пароля.
		/// </summary>
		/// <param name="data">Рядок з даними, що зашифровуються.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="protectedData">Рядок із зашифрованими даними.</param>
		public static Result ProtectDataByPassword(string data, string password, out string protectedData)
		{
			Result res;
			byte[] protectedDataBinary = null;
			protectedData = "";
			// String input with string output.
			res = ProtectDataByPasswordInternal(data, null, password, ref protectedData, ref protectedDataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Зашифровує дані з використанням пароля.
		/// </summary>
		/// <param name="data">Масив байт з даними, що зашифровуються.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="protectedData">Масив байт із зашифрованими даними.</param>
		public static Result ProtectDataByPassword(byte[] data, string password, out byte[] protectedData)
		{
			Result res;
			string protectedDataString = null;
			protectedData = new byte[0];
			// Byte input with byte output.
			res = ProtectDataByPasswordInternal(null, data, password, ref protectedDataString, ref protectedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Розшифровує дані з використанням пароля.
		/// </summary>
		/// <param name="protectedDataString">Рядок із зашифрованими даними.</param>
		/// <param name="protectedDataBinary">Масив байт із зашифрованими даними.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="dataString">Рядок з даними, що розшифровуються.</param>
		/// <param name="dataBinary">Масив байт з даними, що розшифровуються.</param>
		/// <returns></returns>
		public static Result UnprotectDataByPassword(string protectedDataString, byte[] protectedDataBinary, string password, ref string dataString, ref byte[] dataBinary)
		{
			Result res = UnprotectDataByPasswordInternal(protectedDataString, protectedDataBinary, password, ref dataString, ref dataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Розшифровує дані з використанням пароля.
		/// </summary>
		/// <param name="protectedData">Рядок із зашифрованими даними.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="data">Рядок з даними, що розшифровуються.</param>
		public static Result UnprotectDataByPassword(string protectedData, string password, out string data)
		{
			Result res;
			byte[] dataBinary = null;
			data = "";
			// String protected data with string result. The binary result slot is null.
			res = UnprotectDataByPasswordInternal(protectedData, null, password, ref data, ref dataBinary);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}


		/// <summary>
		/// Розшифровує дані з використанням пароля.
		/// </summary>
		/// <param name="protectedData">Масив байт із зашифрованими даними.</param>
		/// <param name="password">Пароль.</param>
		/// <param name="data">Масив байт з даними, що розшифровуються.</param>
		public static Result UnprotectDataByPassword(byte[] protectedData, string password, out byte[] data)
		{
			Result res;
			string dataString = null;
			data = new byte[0];
			// Byte protected data with byte result. The string result slot is null.
			res = UnprotectDataByPasswordInternal(null, protectedData, password, ref dataString, ref data);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#region Функции

		#region Функции с контекстом (ключом)

		/// <summary>
		/// Возвращает информацию о том, кто зашифровал данные для получателя. Информация 
		/// содержит атрибуты сертификата и сертификат отправителя.
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="recipientCert">Сертификат получателя данных.</param>
		/// <param name="dynamicKey">Были ли зашифрованы данные с динамическим ключом (true).</param>
		/// <param name="info">Атрибуты сертификата.</param>
		/// <param name="certificate">Сертификат отправителя.</param>
		public static Result CtxGetSenderInfo(IntPtr context, string envelopedData, byte[] recipientCert, out bool dynamicKey, out EU_CERT_INFO_EX info, ref byte[] certificate)
		{
			// Context functions pass the context as the last argument of the internal call. The
			// string or byte envelope goes in its own slot and the other slot is null.
			Result res = GetSenderInfoInternal(envelopedData, null, recipientCert, out dynamicKey, out info, ref certificate, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о том, кто зашифровал данные для получателя. Информация 
		/// содержит атрибуты сертификата и сертификат отправителя.
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="recipientCert">Сертификат получателя данных.</param>
		/// <param name="dynamicKey">Были ли зашифрованы данные с динамическим ключом (true).</param>
		/// <param name="info">Атрибуты сертификата.</param>
		/// <param name="certificate">Сертификат отправителя.</param>
		public static Result CtxGetSenderInfo(IntPtr context, byte[] envelopedData, byte[] recipientCert, out bool dynamicKey, out EU_CERT_INFO_EX info, ref byte[] certificate)
		{
			// The binary overload puts the envelope in the second slot and null in the first.
			Result res = GetSenderInfoInternal(null, envelopedData, recipientCert, out dynamicKey, out info, ref certificate, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о том, кто зашифровал файл для получателя. Информация 
		/// содержит атрибуты сертификата и сертификат отправителя.
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="envelopedFileName">Зашифрованный файл.</param>
		/// <param name="recipientCert">Сертификат получателя файла.</param>
		/// <param name="dynamicKey">Был ли зашифрован файл с динамическим ключом (true).</param>
		/// <param name="info">Атрибуты сертификата.</param>
		/// <param name="certificate">Сертификат отправителя.</param>
		public static Result CtxGetFileSenderInfo(IntPtr context, string envelopedFileName, byte[] recipientCert, out bool dynamicKey, out EU_CERT_INFO_EX info, ref byte[] certificate)
		{
			// The file form reads the envelope from envelopedFileName. The remaining outputs match
			// CtxGetSenderInfo.
			Result res = GetFileSenderInfoInternal(envelopedFileName, recipientCert, out dynamicKey, out info, ref certificate, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает количество получателей зашифрованных данных. 
		/// </summary>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="count">Количество получателей.</param>
		/// <param name="context">Контекст.</param>
		public static Result CtxGetRecipientsCount(IntPtr context, string envelopedData, out int count)
		{
			// This count is the bound for recipientIndex in CtxGetRecipientInfo. Valid indexes run
			// from 0 to count minus 1; for example, a count of 3 allows 0, 1 and 2.
			Result res = GetRecipientsCountInternal(envelopedData, null, out count, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает количество получателей зашифрованных данных. 
		/// </summary>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="count">Количество получателей.</param>
		/// <param name="context">Контекст.</param>
		public static Result CtxGetRecipientsCount(IntPtr context, byte[] envelopedData, out int count)
		{
			// Same count from binary envelope data.
			Result res = GetRecipientsCountInternal(null, envelopedData, out count, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает количество получателей зашифрованного файла. 
		/// </summary>
		/// <param name="fileName">Зашифрованный файл.</param>
		/// <param name="count">Количество получателей.</param>
		/// <param name="context">Контекст.</param>
		public static Result CtxGetFileRecipientsCount(IntPtr context, string fileName, out int count)
		{
			// This count bounds the indexes used with CtxGetFileRecipientInfo.
			Result res = GetFileRecipientsCountInternal(fileName, out count, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о типе получателя и данные о получателе – идентификатор ключа 
		/// или два идентификатора: серийный номер сертификата и издатель сертификата. 
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="recipientIndex">Индекс (в диапазоне от 0 до значения, возвращенного CtxGetRecipientsCount()) получателя.</param>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="recipientInfoType">Тип получателя.</param>
		/// <param name="recipientIssuer">Издатель сертификата получателя.</param>
		/// <param name="recipientSerial">Серийный номер сертификата получателя.</param>
		/// <param name="recipientKeyID">Идентификатор ключа получателя.</param>
		public static Result CtxGetRecipientInfo(IntPtr context, int recipientIndex, string envelopedData, out int recipientInfoType, out string recipientIssuer, out string recipientSerial, out string recipientKeyID)
		{
			// recipientInfoType indicates which outputs are meaningful: either the key identifier,
			// or the issuer and serial pair.
			Result res = GetRecipientInfoInternal(recipientIndex, envelopedData, null, out recipientInfoType, out recipientIssuer, out recipientSerial, out recipientKeyID, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о типе получателя и данные о получателе – идентификатор ключа 
		/// или два идентификатора: серийный номер сертификата и издатель сертификата. 
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="recipientIndex">Индекс (в диапазоне от 0 до значения, возвращенного CtxGetRecipientsCount()) получателя.</param>
		/// <param name="envelopedData">Зашифрованные данные.</param>
		/// <param name="recipientInfoType">Тип получателя.</param>
		/// <param name="recipientIssuer">Издатель сертификата получателя.</param>
		/// <param name="recipientSerial">Серийный номер сертификата получателя.</param>
		/// <param name="recipientKeyID">Идентификатор ключа получателя.</param>
		public static Result CtxGetRecipientInfo(IntPtr context, int recipientIndex, byte[] envelopedData, out int recipientInfoType, out string recipientIssuer, out string recipientSerial, out string recipientKeyID)
		{
			// Binary envelope form of the recipient query. The index range comes from the count
			// for the same data.
			Result res = GetRecipientInfoInternal(recipientIndex, null, envelopedData, out recipientInfoType, out recipientIssuer, out recipientSerial, out recipientKeyID, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о типе получателя и данные о получателе – идентификатор ключа 
		/// или два идентификатора: серийный номер сертификата и издатель сертификата. 
		/// </summary>
		/// <param name="context">Контекст.</param>
		/// <param name="recipientIndex">Индекс (в диапазоне от 0 до значения, возвращенного CtxGetFileRecipientsCount()) получателя.</param>
		/// <param name="envelopedFileName">Имя зашифрованного файла.</param>
		/// <param name="recipientInfoType">Тип получателя.</param>
		/// <param name="recipientIssuer">Издатель сертификата получателя.</param>
		/// <param name="recipientSerial">Серийный номер сертификата получателя.</param>
		/// <param name="recipientKeyID">Идентификатор ключа получателя.</param>
		public static Result CtxGetFileRecipientInfo(IntPtr context, int recipientIndex, string envelopedFileName, out int recipientInfoType, out string recipientIssuer, out string recipientSerial, out string recipientKeyID)
		{
			// File form. The index must come from CtxGetFileRecipientsCount for the same file.
			Result res = GetFileRecipientInfoInternal(recipientIndex, envelopedFileName, out recipientInfoType, out recipientIssuer, out recipientSerial, out recipientKeyID, context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Wraps CtxEnvelopDataInternal with an explicit private-key context. The string overloads
		/// of this family differ from the non-context wrappers: they do not pass a string slot to
		/// the library. They take binary output and Base64-encode it here.
		/// </summary>
		public static Result CtxEnvelopData(IntPtr privateKeyContext, byte[][] recipientCerts, int recipientAppendType, bool signData, bool appendCert, string data, out string envelopedData)
		{
			// The out parameter starts as null, so a caller that ignores the result code gets null
			// rather than a partial string when either step fails.
			envelopedData = null;
			Result res;
			byte[] envelopedDataBinary;
			res = CtxEnvelopDataInternal(privateKeyContext, recipientCerts, recipientAppendType, signData, appendCert, data, null, out envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
				// Returning here keeps BASE64Encode from running on a buffer the failed call never
				// filled, and leaves envelopedData as the null set at the top.
				return res;
			}

			// The library call above always yields binary envelope data. This overload returns a
			// string, so the binary result is converted with BASE64Encode. A failure in that
			// conversion is raised and returned in the same way as a failure in the envelope step.
			res = BASE64Encode(envelopedDataBinary, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxEnvelopData(IntPtr privateKeyContext, byte[][] recipientCerts, int recipientAppendType, bool signData, bool appendCert, string data, out byte[] envelopedData)
		{
			envelopedData = null;
			// The binary output is returned directly, so no encoding step is needed. envelopedData
			// stays as the internal call leaves it on failure.
			Result res = CtxEnvelopDataInternal(privateKeyContext, recipientCerts, recipientAppendType, signData, appendCert, data, null, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxEnvelopData(IntPtr privateKeyContext, byte[][] recipientCerts, int recipientAppendType, bool signData, bool appendCert, byte[] data, out string envelopedData)
		{
			envelopedData = null;
			Result res;
			byte[] envelopedDataBinary;
			res = CtxEnvelopDataInternal(privateKeyContext, recipientCerts, recipientAppendType, signData, appendCert, null, data, out envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
				// An early return keeps the encoding step from seeing the unassigned binary
				// result.
				return res;
			}

			// The binary result is turned into the string form here, as in the string-input
			// overload above. The two string-output overloads differ only in which data slot is
			// filled.
			res = BASE64Encode(envelopedDataBinary, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxEnvelopData(IntPtr privateKeyContext, byte[][] recipientCerts, int recipientAppendType, bool signData, bool appendCert, byte[] data, out byte[] envelopedData)
		{
			envelopedData = null;
			// Binary in, binary out, with no encoding step.
			Result res = CtxEnvelopDataInternal(privateKeyContext, recipientCerts, recipientAppendType, signData, appendCert, null, data, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}


		public static Result CtxDevelopData(IntPtr privateKeyContext, string envelopedData, byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
		{
			// Decrypts with an explicit private-key context. The string envelope goes in the first
			// slot and the binary slot is null.
			Result res = CtxDevelopDataInternal(privateKeyContext, envelopedData, null, senderCert, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxDevelopData(IntPtr privateKeyContext, byte[] envelopedData, byte[] senderCert, out byte[] data, out EU_SENDER_INFO senderInfo)
		{
			// Binary envelope form, with the string slot null.
			Result res = CtxDevelopDataInternal(privateKeyContext, null, envelopedData, senderCert, out data, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxEnvelopFile(IntPtr privateKeyContext, byte[][] recipientCerts, int recipientAppendType, bool signData, bool appendCert, string fileName, string envelopedFileName)
		{
			// File envelope using the given private-key context. Recipient and signing options
			// match CtxEnvelopData.
			Result res = CtxEnvelopFileInternal(privateKeyContext, recipientCerts, recipientAppendType, signData, appendCert, fileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxDevelopFile(IntPtr privateKeyContext, string envelopedFileName, byte[] senderCert, string fileName, out EU_SENDER_INFO senderInfo)
		{
			// Decrypts a file with the context's key and writes the plaintext to fileName.
			Result res = CtxDevelopFileInternal(privateKeyContext, envelopedFileName, senderCert, fileName, out senderInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Appends a portion encrypted under the given private-key context to a string envelope.
		/// Exactly one of the data/previous pairs is filled for each form; the string form sends
		/// null for both binary slots.
		/// </summary>
		public static Result CtxEnvelopAppendData(IntPtr privateKeyContext, string data, byte[] senderCert, string previousEnvelopedData, out string envelopedData)
		{
			envelopedData = null;
			Result res;
			byte[] envelopedDataBinary;
			res = CtxEnvelopAppendDataInternal(privateKeyContext, data, null, senderCert, previousEnvelopedData, null, out envelopedDataBinary);
			if (res != EU_ERROR_NONE)
			{
				RaiseError(res);
				// Stopping here means envelopedData stays null after a failed append, instead of
				// holding an encoding of nothing.
				return res;
			}

			// The append call is also binary-only at the library level, so the string result is
			// produced by Base64-encoding its output. The previous envelope is still passed in as
			// a string.
			res = BASE64Encode(envelopedDataBinary, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// The byte form mirrors the string form. It passes null in the string slots and receives
		/// the binary result directly, with no encoding step.
		/// </summary>
		public static Result CtxEnvelopAppendData(IntPtr privateKeyContext, byte[] data, byte[] senderCert, byte[] previousEnvelopedData, out byte[] envelopedData)
		{
			Result res = CtxEnvelopAppendDataInternal(privateKeyContext, null, data, senderCert, null, previousEnvelopedData, out envelopedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		public static Result CtxEnvelopAppendFile(IntPtr privateKeyContext, string fileName, byte[] senderCert, string prevEnvelopedFileName, string envelopedFileName)
		{
			// Appends to an envelope file under the given context, writing the result to
			// envelopedFileName.
			Result res = CtxEnvelopAppendFileInternal(privateKeyContext, fileName, senderCert, prevEnvelopedFileName, envelopedFileName);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#endregion

		#region Функции сессии

		/// <summary>
		/// Releases a session handle produced by the create, step or load functions. The handle is
		/// not reset here, so the caller's IntPtr still holds the old value afterwards.
		/// </summary>
		public static void SessionDestroy(IntPtr session)
		{
			// SessionDestroy has no return value, so RaiseError is the only place a failure code
			// reaches the caller.
			Result res = SessionDestroyInternal(session);
			if (res != EU_ERROR_NONE)
				RaiseError(res);
		}

		#region Сессии обычного типа

		/// <summary>
		/// Создает сессию по шагам (клиент).
		/// </summary>
		/// <param name="expireTime">Время жизни сессии в секундах.</param>
		/// <param name="clientSession">Контекст сессии.</param>
		/// <param name="clientData">Данные, которые следует передать серверу.</param>
		public static Result ClientSessionCreateStep1(int expireTime, out IntPtr clientSession, out byte[] clientData)
		{
			// Step 1 of the plain session handshake. clientData is sent to the server, which
			// passes it to ServerSessionCreateStep1. Only after both step-2 calls is the session
			// expected to be initialised.
			Result res = ClientSessionCreateStep1Internal(expireTime, out clientSession, out clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию по шагам (сервер).
		/// </summary>
		/// <param name="expireTime">Время жизни сессии в секундах.</param>
		/// <param name="clientData">Данные, полученные от клиента.</param>
		/// <param name="serverSession">Контекст сессии.</param>
		/// <param name="serverData">Данные, которые следует передать клиенту.</param>
		public static Result ServerSessionCreateStep1(int expireTime, byte[] clientData, out IntPtr serverSession, out byte[] serverData)
		{
			// Server side of step 1. It takes the client's step-1 data and produces serverData for
			// ClientSessionCreateStep2.
			Result res = ServerSessionCreateStep1Internal(expireTime, clientData, out serverSession, out serverData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию по шагам (клиент).
		/// </summary>
		/// <param name="clientSession">Контекст сессии.</param>
		/// <param name="serverData">Данные, полученные от сервера.</param>
		/// <param name="clientData">Данные, которые следует передать серверу.</param>
		public static Result ClientSessionCreateStep2(IntPtr clientSession, byte[] serverData, out byte[] clientData)
		{
			// The out buffer starts empty so that the caller gets a non-null array even if the
			// internal call leaves it untouched.
			clientData = new byte[0];
			// Step 2 must run on the handle from ClientSessionCreateStep1, with the server data
			// from ServerSessionCreateStep1. Its output, if any, goes to ServerSessionCreateStep2.
			Result res = ClientSessionCreateStep2Internal(clientSession, serverData, ref clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию по шагам (клиент).
		/// </summary>
		/// <param name="clientSession">Контекст сессии.</param>
		/// <param name="serverData">Данные, полученные от сервера.</param>
		public static Result ClientSessionCreateStep2(IntPtr clientSession, byte[] serverData)
		{
			Result res;
			// This overload throws away any client data produced by step 2 by passing a null
			// buffer by reference. It suits the case where nothing has to be sent back to the
			// server.
			byte[] clientData = null;
			res = ClientSessionCreateStep2Internal(clientSession, serverData, ref clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию по шагам (сервер).
		/// </summary>
		/// <param name="serverSession">Контекст сессии.</param>
		/// <param name="clientData">Данные, полученные от клиента.</param>
		public static Result ServerSessionCreateStep2(IntPtr serverSession, byte[] clientData)
		{
			// The final server step uses the client's step-2 data. The server side has no further
			// output to send.
			Result res = ServerSessionCreateStep2Internal(serverSession, clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#endregion

		#region Сессии типа диффи-хеллмана

		/// <summary>
		/// Создает сессию диффи-хеллмана на клиенте (1-й вариант).
		/// </summary>
		/// <param name="expireTime">Время жизни сессии в секундах.</param>
		/// <param name="serverCertIssuer">Издатель сертификата стороны сервера.</param>
		/// <param name="serverCertSerial">Серийный номер сертификата стороны сервера.</param>
		/// <param name="clientSession">Создаваемый контекст сессии.</param>
		/// <param name="clientData">Данные, которые следует передать серверу.</param>
		public static Result ClientDynamicKeySessionCreate(int expireTime, string serverCertIssuer, string serverCertSerial, out IntPtr clientSession, out byte[] clientData)
		{
			// The issuer/serial form. The certificate slot is null, so the server certificate is
			// located by issuer and serial number rather than passed in.
			Result res = ClientDynamicKeySessionCreateInternal(expireTime, serverCertIssuer, serverCertSerial, null, out clientSession, out clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию диффи-хеллмана на клиенте (2-й вариант).
		/// </summary>
		/// <param name="expireTime">Время жизни сессии в секундах.</param>
		/// <param name="serverCert">Сертификат стороны сервера.</param>
		/// <param name="clientSession">Создаваемый контекст сессии.</param>
		/// <param name="clientData">Данные, которые следует передать серверу.</param>
		public static Result ClientDynamicKeySessionCreate(int expireTime, byte[] serverCert, out IntPtr clientSession, out byte[] clientData)
		{
			// The certificate form. Issuer and serial are null and the server certificate is given
			// directly. Exactly one of the two identifications is supplied per call.
			Result res = ClientDynamicKeySessionCreateInternal(expireTime, null, null, serverCert, out clientSession, out clientData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Создает сессию диффи-хеллмана на сервере.
		/// </summary>
		/// <param name="expireTime">Время жизни сессии в секундах.</param>
		/// <param name="clientData">Данные, полученные от клиента.</param>
		/// <param name="serverSession">Создаваемый контекст сессии.</param>
		public static Result ServerDynamicKeySessionCreate(int expireTime, byte[] clientData, out IntPtr serverSession)
		{
			// The server side of the dynamic-key session is created in one call from the client's
			// data. No data flows back to the client.
			Result res = ServerDynamicKeySessionCreateInternal(expireTime, clientData, out serverSession);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#endregion

		/// <summary>
		/// Проверяет инициализацию сессии (установлена ли сессия).
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		public static bool SessionIsInitialized(IntPtr session)
		{
			bool initialized;
			// The result code is not returned. On failure it is only passed to RaiseError, and the
			// method then returns whatever the internal call left in initialized. Callers that
			// need the error code cannot get it from this method.
			Result res = SessionIsInitializedInternal(session, out initialized);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			// The flag is returned even when res was not EU_ERROR_NONE.
			return initialized;
		}

		/// <summary>
		/// Сохраняет сессию в бинарный буфер.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="sessionData">Сохраненная сессия.</param>
		public static Result SessionSave(IntPtr session, out byte[] sessionData)
		{
			// The saved buffer can be passed to SessionLoad later to restore the session.
			Result res = SessionSaveInternal(session, out sessionData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Загружает сессию из бинарного буфера.
		/// </summary>
		/// <param name="sessionData">Буфер с сохраненной сессией.</param>
		/// <param name="session">Контекст загруженной сессии.</param>
		public static Result SessionLoad(byte[] sessionData, out IntPtr session)
		{
			// Loading yields a new session handle, which is released with SessionDestroy like any
			// other.
			Result res = SessionLoadInternal(sessionData, out session);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Проверяет сертификаты участников сессии.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		public static Result SessionCheckCertificates(IntPtr session)
		{
			Result res = SessionCheckCertificatesInternal(session);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрует порцию данных с помощью сессии.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="data">Исходная порция данных.</param>
		/// <param name="encryptedData">Зашифрованная порция данных.</param>
		public static Result SessionEncrypt(IntPtr session, byte[] data, out byte[] encryptedData)
		{
			// Encrypt and decrypt share one internal routine. The boolean selects the direction:
			// true encrypts, false decrypts.
			Result res = SessionProccessDataInternal(session, true, data, out encryptedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Шифрует порцию данных с помощью сессии в виде потока.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="data">Исходная порция данных.</param>
		public static Result SessionEncryptContinue(IntPtr session, ref byte[] data)
		{
			// The streaming form works in place. The buffer passed by ref is replaced with the
			// processed portion, and the direction flag is true, which encrypts.
			Result res = SessionProccessDataContinueInternal(session, true, ref data);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Дешифрует порцию данных с помощью сессии.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="encryptedData">Зашифрованная порция данных.</param>
		/// <param name="data">Исходная порция данных.</param>
		public static Result SessionDecrypt(IntPtr session, byte[] encryptedData, out byte[] data)
		{
			// The same shared routine is used with false, which decrypts. Output goes to a
			// separate out buffer, not in place.
			Result res = SessionProccessDataInternal(session, false, encryptedData, out data);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Дешифрует порцию данных с помощью сессии в виде потока.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="encryptedData">Зашифрованная порция данных.</param>
		public static Result SessionDecryptContinue(IntPtr session, ref byte[] encryptedData)
		{
			// The in-place streaming decrypt uses false for the direction. encryptedData holds the
			// decrypted portion on return.
			Result res = SessionProccessDataContinueInternal(session, false, ref encryptedData);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Возвращает информацию о сертификате собеседника по сессии.
		/// </summary>
		/// <param name="session">Контекст сессии.</param>
		/// <param name="certInfo">Информация о сертификате собеседника.</param>
		public static Result SessionGetPeerCertificateInfo(IntPtr session, out EU_CERT_INFO certInfo)
		{
			Result res = SessionGetPeerCertificateInfoInternal(session, out certInfo);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#endregion

		#endregion

		#region Функции без контекста

		/// <summary>
		/// Создает контекст.
		/// </summary>
		/// <param name="context">созданный контекст.</param>
		public static Result CtxCreate(out IntPtr context)
		{
			// A context created here is later passed to the Ctx functions and released with
			// CtxFree.
			Result res = CtxCreateInternal(out context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Освобождает ресурсы контекста. Дальнейшая работа с контекстом невозможна.
		/// </summary>
		/// <param name="context">созданный контекст.</param>
		public static void CtxFree(IntPtr context)
		{
			// CtxFree has no return value either, so RaiseError is the only channel for a failure.
			// The context should not be used after this call, whatever the result.
			Result res = CtxFreeInternal(context);
			if (res != EU_ERROR_NONE)
				RaiseError(res);
		}

		/// <summary>
		/// Устанавливает логический параметр контекста. 
		/// </summary>
		/// <param name="context">контекст.</param>
		/// <param name="parameterName">Имя параметра, который требуется установить.</param>
		/// <param name="parameterValue">Значение параметра, который устанавливается.</param>
		public static Result CtxSetParameter(IntPtr context, string parameterName, bool parameterValue)
		{
			// Only boolean parameters are set through this wrapper.
			Result res = CtxSetParameterInternal(context, parameterName, parameterValue);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		#endregion

		#region Функции клиента контроля статуса

		/// <summary>
		/// Проверяет, запущен ли клиент контроля статуса.
		/// </summary>
		public static Result SCClientIsRunning(out bool running)
		{
			// running is set by the internal call. It has meaning only when the result is
			// EU_ERROR_NONE.
			Result res = SCClientIsRunningInternal(out running);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Запускает клиент контроля статуса.
		/// </summary>
		public static Result SCClientStart()
		{
			Result res = SCClientStartInternal();
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Останавливает клиент контроля статуса.
		/// </summary>
		public static void SCClientStop()
		{
			// The internal result, if any, is neither checked nor raised. Stopping the
			// status-check client reports no errors through this wrapper.
			SCClientStopInternal();
		}

		/// <summary>
		/// Динамически добавляет шлюз контроля статуса.
		/// </summary>
		/// <param name="gateName">Имя шлюза.</param>
		/// <param name="connectPort">Порт подключения к шлюзу.</param>
		/// <param name="gatewayAddress">Адрес шлюза.</param>
		/// <param name="gatewayPort">Порт шлюза.</param>
		/// <param name="externalInterface">Внешний интерфейс.</param>
		/// <param name="externalRouterIPAddress">IP-адрес внешнего роутера.</param>
		public static Result SCClientAddGate(string gateName, short connectPort, string gatewayAddress, short gatewayPort, string externalInterface, string externalRouterIPAddress)
		{
			// Ports reach the library as short, so this overload is the one that defines the value
			// actually sent. The int overload only narrows into it.
			Result res = SCClientAddGateInternal(gateName, connectPort, gatewayAddress, gatewayPort, externalInterface, externalRouterIPAddress);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Динамически добавляет шлюз контроля статуса.
		/// </summary>
		/// <param name="gateName">Имя шлюза.</param>
		/// <param name="connectPort">Порт подключения к шлюзу.</param>
		/// <param name="gatewayAddress">Адрес шлюза.</param>
		/// <param name="gatewayPort">Порт шлюза.</param>
		/// <param name="externalInterface">Внешний интерфейс.</param>
		/// <param name="externalRouterIPAddress">IP-адрес внешнего роутера.</param>
		public static Result SCClientAddGate(string gateName, int connectPort, string gatewayAddress, int gatewayPort, string externalInterface, string externalRouterIPAddress)
		{
			// The int ports are narrowed with an unchecked cast to short. Values above 32767 wrap
			// to negative numbers: 40000 becomes -25536, and 65535 becomes -1. Values from 0 to
			// 32767 pass through unchanged.
			return SCClientAddGate(gateName, (short)connectPort, gatewayAddress, (short)gatewayPort, externalInterface, externalRouterIPAddress);
		}

		/// <summary>
		/// Динамически удаляет шлюз контроля статуса.
		/// </summary>
		/// <param name="connectPort">Порт подключения к шлюзу.</param>
		public static Result SCClientRemoveGate(short connectPort)
		{
			Result res = SCClientRemoveGateInternal(connectPort);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}

		/// <summary>
		/// Динамически удаляет шлюз контроля статуса.
		/// </summary>
		/// <param name="connectPort">Порт подключения к шлюзу.</param>
		public static Result SCClientRemoveGate(int connectPort)
		{
			// The same short cast applies here as in SCClientAddGate. The port given must narrow
			// to the same short value used when the gate was added, or the removal addresses a
			// different connect port. For example, 40000 here and 40000 there both become -25536
			// and still match.
			return SCClientRemoveGate((short)connectPort);
		}

		/// <summary>
		/// Получает статистическую информацию от клиента контроля статуса.
		/// </summary>
		/// <param name="statistic">Статистическая информация.</param>
		public static Result SCClientGetStatistic(out EU_SCC_STATISTIC statistic)
		{
			// The statistic is filled by the library. It has meaning only on success.
			Result res = SCClientGetStatisticInternal(out statistic);
			if (res != EU_ERROR_NONE)
				RaiseError(res);

			return res;
		}
		#endregion
	}
}
