using System;
using System.Runtime.InteropServices;

namespace Common.EUSignDroid
{
	public partial class IEUSignCP
	{
		public partial class EUMarshal
		{
			/// <summary>
			/// Розмір вказівника в байтах
			/// </summary>
			public static int PTR_SIZE = Marshal.SizeOf(typeof(IntPtr));
			/// <summary>
			/// Розмір integer в байтах
			/// </summary>
			public static int INT_SIZE = 4;
			/// <summary>
			/// Розмір boolean в байтах
			/// </summary>
			public static int BOOL_SIZE = 4;
			/// <summary>
			/// Розмір wide char в байтах
			/// </summary>
			public static int WCHAR_SIZE = 4;
			/// <summary>
			/// Розмір DWORD в байтах
			/// </summary>
			public static int DWORD_SIZE = EUMarshal.PTR_SIZE;
			/// <summary>
			/// Розмір DWORDLONG в байтах
			/// </summary>
			public static int DWORDLONG_SIZE = 8;

			/// <summary>
			/// Builds managed copies of the certificate info that the native library returned
			/// through _intDataPtr. The returned array has one entry per pointer in the native
			/// list.
			/// </summary>
			public EU_CERT_INFO_EX[] GetCertsInfoEx(bool freeData = true)
			{
				// Code 2 is thrown when no output slot was prepared for the native call.
				if (_intDataPtr == IntPtr.Zero)
				{
					throw new EUSignCPException(EU_ERROR_BAD_PARAMETER);
				}
				EU_CERT_INFO_EX[] certificates;
				IntPtr list = IntPtr.Zero;
				try
				{
					IntPtr ptr;
					int count = 0;
					list = Marshal.ReadIntPtr(this._intDataPtr);
					ptr = list;
					// The native buffer begins with a DWORD element count, followed by an array of
					// pointers, one per certificate. ReadDWORD returns the pointer advanced past
					// the count.
					ptr = ReadDWORD(ptr, out count);
					certificates = new EU_CERT_INFO_EX[count];
					// Reads the first element pointer before the loop; the loop rereads it each
					// pass, so this value is never used on its own. With a count of zero this
					// still dereferences the list start.
					IntPtr certificate = Marshal.ReadIntPtr(ptr);
					for (int i = 0; i < count; i++)
					{
						certificate = Marshal.ReadIntPtr(ptr);
						certificates[i] = new EU_CERT_INFO_EX(certificate);
						// Steps to the next pointer slot. On a 64-bit process PTR_SIZE is 8, so
						// element 3 sits at 3 * 8 = 24 bytes past the count.
						ptr = new IntPtr(ptr.ToInt64() + (long)PTR_SIZE);
					}
					// With freeData false, the native list and the slot stay allocated, and the
					// caller owns releasing them.
					if (freeData)
					{
						// The receivers list must be released through its own library call before
						// FreeData runs, because FreeData zeroes the slot that holds this pointer.
						// Without this call the native list would stay allocated.
						EUFreeReceiversCertificates(list);
						Marshal.WriteIntPtr(this._intDataPtr, IntPtr.Zero);
						this.FreeData();
					}
					return certificates;
				}
				catch (Exception)
				{
					try
					{
						// Releases the native list on any failure, once it has been read, so a bad
						// element does not leave it allocated. Errors from the release are
						// swallowed so that the caller always gets code 6.
						if (list != IntPtr.Zero)
						{
							EUFreeReceiversCertificates(list);
						}
					}
					catch (Exception)
					{
					}
					throw new EUSignCPException(EU_ERROR_MEMORY_ALLOCATION);
				}
			}
			/// <summary>
			/// Releases, in order, the library buffer referenced from the slot, then the slot
			/// itself, then the length slot. This can be called repeatedly, because each pointer is
			/// reset to zero after it is freed.
			/// </summary>
			public void FreeData()
			{
				try
				{
					// Only memory that the library allocated goes back to the library. A slot that
					// does not hold library data is freed only as an HGlobal.
					if (this._isLibraryDataPtr && this._intDataPtr != IntPtr.Zero)
					{
						IntPtr ptr = Marshal.ReadIntPtr(this._intDataPtr);
						if (ptr != IntPtr.Zero)
						{
							// Memory obtained through a context must be freed through the same
							// context.
							if (_context != IntPtr.Zero)
							{
								EUCtxFreeMemory(_context, ptr);
							}
							else
							{
								EUFreeMemory(ptr);
							}
						}
						// Clears the slot so that a second call cannot free the same library
						// buffer twice.
						Marshal.WriteIntPtr(this._intDataPtr, IntPtr.Zero);
					}
					if (this._intDataPtr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(this._intDataPtr);
						this._intDataPtr = IntPtr.Zero;
					}
					if (this._intBinaryDataLengthPtr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(this._intBinaryDataLengthPtr);
						this._intBinaryDataLengthPtr = IntPtr.Zero;
					}
				}
				catch (Exception)
				{
					// On failure the pointers are dropped instead of being retried, so memory
					// already freed is never freed again. Whatever was not yet freed leaks.
					_intDataPtr = IntPtr.Zero;
					_intBinaryDataLengthPtr = IntPtr.Zero;
				}
			}
		}
		/// <summary>
		/// The values are the Windows code page numbers for these encodings.
		/// </summary>
		private enum EU_STRING_ENCODING
		{
			CP1251 = 1251,
			UTF8 = 65001
		};
		/// <summary>
		/// Ключ для захиста системного ключа користувача
		/// </summary>
		public enum EU_KEY_MEDIA_SOURCE_TYPE
		{
			/// <summary>
			/// Отримати від оператора
			/// </summary>
			OPERATOR = 1,
			/// <summary>
			/// Фіксований ключ
			/// </summary>
			FIXED = 2
		};
		/// <summary>
		/// Довжина модуля RSA-ключа
		/// </summary>
		public enum EU_DS_RSA_KEY_LENGTH
		{
			/// <summary>
			/// Модуль RSA-ключа - 1024 бітів
			/// </summary>
			RSA_1024 = 1,
			/// <summary>
			/// Модуль RSA-ключа - 2048 бітів
			/// </summary>
			RSA_2048 = 2,
			/// <summary>
			/// Модуль RSA-ключа - 3072 бітів
			/// </summary>
			RSA_3072 = 3,
			/// <summary>
			/// Модуль RSA-ключа - 4096 бітів
			/// </summary>
			RSA_4096 = 4,
			/// <summary>
			/// Модуль RSA-ключа отримується з файла
			/// </summary>
			FILE = 5
		};
		/// <summary>
		/// Параметри ДСТУ
		/// </summary>
		public enum EU_DS_UA_KEY_LENGTH
		{
			/// <summary>
			/// Параметр ДСТУ - EC-191
			/// </summary>
			EC_191 = 1,
			/// <summary>
			/// Параметр ДСТУ - EC-257
			/// </summary>
			EC_257 = 2,
			/// <summary>
			/// Параметр ДСТУ - EC-307
			/// </summary>
			EC_307 = 3,
			/// <summary>
			/// Параметри отримуються з файла
			/// </summary>
			FILE = 4,
		};
		/// <summary>
		/// Параметри та алгоритми, з якими будуть використовуватись ключи
		/// </summary>
		public enum EU_KEYS_TYPE
		{
			/// <summary>
			/// Параметри невизначені
			/// </summary>
			NONE = 0,
			/// <summary>
			/// Використовуються параметри та алгоритми ДСТУ
			/// </summary>
			DSTU_AND_ECDH_WITH_GOSTS = 1,
			/// <summary>
			/// Використовується RSA-криптографія.
			/// </summary>
			RSA_WITH_SHA = 2
		};
		/// <summary>
		/// Параметри протоколу розсилки
		/// </summary>
		public enum EU_KEP_UA_KEY_LENGTH
		{
			/// <summary>
			/// Параметр розсилки - EC-257
			/// </summary>
			EC_257 = 1,
			/// <summary>
			/// Параметр розсилки - EC-431
			/// </summary>
			EC_431 = 2,
			/// <summary>
			/// Параметр розсилки - EC-571
			/// </summary>
			EC_571 = 3,
			/// <summary>
			/// Параметри отримуються з файла
			/// </summary>
			FILE = 4
		};
		/// <summary>
		/// Мова текстів
		/// </summary>
		public enum EU_LANG
		{
			/// <summary>
			/// DEFAULT is 0 and leaves the choice of language to the library.
			/// </summary>
			DEFAULT = 0,
			UA = 1,
			RU = 2,
			EN = 3
		};
		/// <summary>
		/// Тип суб'єкта наглядового органу
		/// </summary>
		public enum EU_SUBJECT_TYPE
		{
			/// <summary>
			/// Суб'єкт не вказан
			/// </summary>
			UNDIFFERENCED = 0,
			/// <summary>
			/// Суб'єкт - центр сертифікації (ЦЗО)
			/// </summary>
			CA = 1,
			/// <summary>
			/// Суб'єкт - сервер центру сертифікації
			/// </summary>
			CA_SERVER = 2,
			/// <summary>
			/// Суб'єкт - адміністратор реєстраційної служби (ЦСК)
			/// </summary>
			RA_ADMINISTRATOR = 3,
			/// <summary>
			/// Кінцевий суб'єкт
			/// </summary>
			END_USER = 4
		};
		/// <summary>
		/// Підтип серверів центру сертифікації
		/// </summary>
		public enum EU_SUBJECT_SUB_TYPE
		{
			/// <summary>
			/// Непідтриманий підтип сервера ЦСК (ЦЗО)
			/// </summary>
			CA_SERVER_UNDIFFERENCED = 0,
			/// <summary>
			/// Сервер протоколу CMP
			/// </summary>
			CA_SERVER_CMP = 1,
			/// <summary>
			/// Сервер протоколу TSP
			/// </summary>
			CA_SERVER_TSP = 2,
			/// <summary>
			/// Сервер протоколу OCSP
			/// </summary>
			CA_SERVER_OCSP = 3
		};
		/// <summary>
		/// Довідкова інформація про користувача.
		/// Довідкова інформація використовується наглядовим органом для обробки сертифікатів користувача
		/// </summary>
		public struct EU_USER_INFO
		{
			/// <summary>
			/// Версія інформаційної структури
			/// </summary>
			public int version;
			/// <summary>
			/// Загальне ім'я
			/// </summary>
			public string commonName;
			/// <summary>
			/// Населений пункт
			/// </summary>
			public string locality;
			/// <summary>
			/// Область
			/// </summary>
			public string state;
			/// <summary>
			/// Організація
			/// </summary>
			public string organization;
			/// <summary>
			/// Підрозділ організації
			/// </summary>
			public string orgUnit;
			/// <summary>
			/// Посада
			/// </summary>
			public string title;
			/// <summary>
			/// Вулиця
			/// </summary>
			public string street;
			/// <summary>
			/// Телефон
			/// </summary>
			public string phone;
			/// <summary>
			/// Прізвище
			/// </summary>
			public string surname;
			/// <summary>
			/// Ім'я по батькові
			/// </summary>
			public string givenname;
			/// <summary>
			/// Електронна пошта
			/// </summary>
			public string email;
			/// <summary>
			/// DNS
			/// </summary>
			public string dns;
			/// <summary>
			/// ЄДРПОУ
			/// </summary>
			public string edrpouCode;
			/// <summary>
			/// ДРФО
			/// </summary>
			public string drfoCode;
			/// <summary>
			/// НБУ код
			/// </summary>
			public string nbuCode;
			/// <summary>
			/// Код СПФМ
			/// </summary>
			public string spfmCode;
			/// <summary>
			/// Код органу ЄДР
			/// </summary>
			public string oCode;
			/// <summary>
			/// Код підрозділу органу ЄДР
			/// </summary>
			public string ouCode;
			/// <summary>
			/// Код користувача ЄДР
			/// </summary>
			public string userCode;
			/// <summary>
			/// User Principal Name
			/// </summary>
			public string upn;
			/// <summary>
			/// Унікальний номер запису в РЗО або в ЄДР
			/// </summary>
			public string unzr;
			/// <summary>
			/// Код країни
			/// </summary>
			public string country;
		}
		/// <summary>
		/// Час та дата у вигляді день-місяць-рік-година-хвилина-секунда-мілісекунда
		/// </summary>
		public struct SYSTEMTIME
		{
			/// <summary>
			/// Рік. Повні чотири цифри
			/// </summary>
			public short wYear;
			/// <summary>
			/// Місяць
			/// </summary>
			public short wMonth;
			/// <summary>
			/// День тижня
			/// </summary>
			public short wDayOfWeek;
			/// <summary>
			/// День місяця
			/// </summary>
			public short wDay;
			/// <summary>
			/// Години
			/// </summary>
			public short wHour;
			/// <summary>
			/// Хвилини
			/// </summary>
			public short wMinute;
			/// <summary>
			/// Секунди
			/// </summary>
			public short wSecond;
			/// <summary>
			/// Мілісекунди
			/// </summary>
			public short wMilliseconds;
		}
		/// <summary>
		/// Values start at 4 because they must match the numbering the native library uses, so they
		/// must not be renumbered.
		/// </summary>
		public enum EU_CONTENT_ENC_ALGO_TYPE
		{
			TDES_CBC = 4,
			AES_128_CBC = 5,
			AES_192_CBC = 6,
			AES_256_CBC = 7
		};
	}
}
