namespace Common.CoreStandard.Properties {
    /// <summary>
    ///   Класс ресурсов со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Common.CoreStandard.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить подключение.
        /// </summary>
        public static string AddConnection {
            get {
                return ResourceManager.GetString("AddConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить новую настройку.
        /// </summary>
        public static string AddNew {
            get {
                return ResourceManager.GetString("AddNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключиться к безопасному сервису.
        /// </summary>
        public static string AddSecureConnection {
            get {
                return ResourceManager.GetString("AddSecureConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключиться к другому серверу.
        /// </summary>
        public static string AddUrl {
            get {
                return ResourceManager.GetString("AddUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выход из приложения.
        /// </summary>
        public static string ApplicationExit {
            get {
                return ResourceManager.GetString("ApplicationExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на App Store.
        /// </summary>
        public static string AppStore {
            get {
                return ResourceManager.GetString("AppStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Assembly:.
        /// </summary>
        public static string Assembly {
            get {
                return ResourceManager.GetString("Assembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Назад.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BT не включен.
        /// </summary>
        public static string BluetoothIsNotEnabled {
            get {
                return ResourceManager.GetString("BluetoothIsNotEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на УЦ.
        /// </summary>
        public static string CA {
            get {
                return ResourceManager.GetString("CA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позвонить.
        /// </summary>
        public static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера недоступна.
        /// </summary>
        public static string CameraIsUnavailable {
            get {
                return ResourceManager.GetString("CameraIsUnavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Срочно сменить пароль для входа.
        /// </summary>
        public static string CannotChangePassword {
            get {
                return ResourceManager.GetString("CannotChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось проверить соединение.
        /// </summary>
        public static string CannotCheckConnection {
            get {
                return ResourceManager.GetString("CannotCheckConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удается подключиться к серверу.
        /// </summary>
        public static string CannotConnectToServer {
            get {
                return ResourceManager.GetString("CannotConnectToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно подключиться к сканеру. Ошибка порта..
        /// </summary>
        public static string CannotConnectToWiredScanner {
            get {
                return ResourceManager.GetString("CannotConnectToWiredScanner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не существует диалога созданного Вами..
        /// </summary>
        public static string CannotDeleteDialog {
            get {
                return ResourceManager.GetString("CannotDeleteDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Веб расчет не найден для этого объекта..
        /// </summary>
        public static string CannotFindWebCalculation {
            get {
                return ResourceManager.GetString("CannotFindWebCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно установить соединение с сервером и Вы указали SSL сертификат, для входа в приложение.
        /// </summary>
        public static string CannotLogin {
            get {
                return ResourceManager.GetString("CannotLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно открыть вложение.
        /// </summary>
        public static string CannotOpenAttachment {
            get {
                return ResourceManager.GetString("CannotOpenAttachment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось найти выбранный файл.
        /// </summary>
        public static string CannotOpenFile {
            get {
                return ResourceManager.GetString("CannotOpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат.
        /// </summary>
        public static string Certificate {
            get {
                return ResourceManager.GetString("Certificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изм..
        /// </summary>
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменить пароль.
        /// </summary>
        public static string ChangePassword {
            get {
                return ResourceManager.GetString("ChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменение пароля....
        /// </summary>
        public static string ChangingPassword {
            get {
                return ResourceManager.GetString("ChangingPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка разрешений камеры....
        /// </summary>
        public static string CheckCameraPermission {
            get {
                return ResourceManager.GetString("CheckCameraPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверить подключение.
        /// </summary>
        public static string CheckConnection {
            get {
                return ResourceManager.GetString("CheckConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверить обновления.
        /// </summary>
        public static string CheckForUpdates {
            get {
                return ResourceManager.GetString("CheckForUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка подключения к серверу....
        /// </summary>
        public static string CheckingServerConnection {
            get {
                return ResourceManager.GetString("CheckingServerConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверьте статус сети.
        /// </summary>
        public static string CheckNetworkStatus {
            get {
                return ResourceManager.GetString("CheckNetworkStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверить подключение к серверу.
        /// </summary>
        public static string CheckServerConnection {
            get {
                return ResourceManager.GetString("CheckServerConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка разрешений хранилища....
        /// </summary>
        public static string CheckStoragePermission {
            get {
                return ResourceManager.GetString("CheckStoragePermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверьте правильность номера телефона.
        /// </summary>
        public static string CheckThePhoneNumberIsCorrect {
            get {
                return ResourceManager.GetString("CheckThePhoneNumberIsCorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите.
        /// </summary>
        public static string Choose {
            get {
                return ResourceManager.GetString("Choose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите действие:.
        /// </summary>
        public static string ChooseAction {
            get {
                return ResourceManager.GetString("ChooseAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите оператора.
        /// </summary>
        public static string ChooseAnOperator {
            get {
                return ResourceManager.GetString("ChooseAnOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать пользователя.
        /// </summary>
        public static string ChooseUser {
            get {
                return ResourceManager.GetString("ChooseUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Клиентский сертификат:.
        /// </summary>
        public static string ClientCertificate {
            get {
                return ResourceManager.GetString("ClientCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SSL сертификат должен быть указан для входа в приложение, но он не указан..
        /// </summary>
        public static string ClientCertificateNotSpecified {
            get {
                return ResourceManager.GetString("ClientCertificateNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение.
        /// </summary>
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключиться.
        /// </summary>
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно подключиться к серверу, пожалуйста, проверьте, ваше подключение к Интернету, адрес сервера и повторите попытку, если это не решило проблему, обратитесь в поддержку..
        /// </summary>
        public static string ConnectionErrorLongText {
            get {
                return ResourceManager.GetString("ConnectionErrorLongText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось подключиться к сканеру..
        /// </summary>
        public static string ConnectionToScanerFailed {
            get {
                return ResourceManager.GetString("ConnectionToScanerFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к сканеру....
        /// </summary>
        public static string ConnectToTheScanner {
            get {
                return ResourceManager.GetString("ConnectToTheScanner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать в буфер.
        /// </summary>
        public static string CopyToClipboard {
            get {
                return ResourceManager.GetString("CopyToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .
        /// </summary>
        public static string DateToShortStringDay {
            get {
                return ResourceManager.GetString("DateToShortStringDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ч.
        /// </summary>
        public static string DateToShortStringHour {
            get {
                return ResourceManager.GetString("DateToShortStringHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м.
        /// </summary>
        public static string DateToShortStringMinute {
            get {
                return ResourceManager.GetString("DateToShortStringMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м.
        /// </summary>
        public static string DateToShortStringMonth {
            get {
                return ResourceManager.GetString("DateToShortStringMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с.
        /// </summary>
        public static string DateToShortStringSecond {
            get {
                return ResourceManager.GetString("DateToShortStringSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на г.
        /// </summary>
        public static string DateToShortStringYear {
            get {
                return ResourceManager.GetString("DateToShortStringYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на д.
        /// </summary>
        public static string DateToStringDay {
            get {
                return ResourceManager.GetString("DateToStringDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на д..
        /// </summary>
        public static string DateToStringDays {
            get {
                return ResourceManager.GetString("DateToStringDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ч..
        /// </summary>
        public static string DateToStringHour {
            get {
                return ResourceManager.GetString("DateToStringHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ч..
        /// </summary>
        public static string DateToStringHours {
            get {
                return ResourceManager.GetString("DateToStringHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м..
        /// </summary>
        public static string DateToStringMinute {
            get {
                return ResourceManager.GetString("DateToStringMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м..
        /// </summary>
        public static string DateToStringMinutes {
            get {
                return ResourceManager.GetString("DateToStringMinutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м..
        /// </summary>
        public static string DateToStringMonth {
            get {
                return ResourceManager.GetString("DateToStringMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м..
        /// </summary>
        public static string DateToStringMonths {
            get {
                return ResourceManager.GetString("DateToStringMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с..
        /// </summary>
        public static string DateToStringSeconds {
            get {
                return ResourceManager.GetString("DateToStringSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на г..
        /// </summary>
        public static string DateToStringYear {
            get {
                return ResourceManager.GetString("DateToStringYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на г..
        /// </summary>
        public static string DateToStringYears {
            get {
                return ResourceManager.GetString("DateToStringYears", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на г.
        /// </summary>
        public static string DateToStringYearString {
            get {
                return ResourceManager.GetString("DateToStringYearString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на День.
        /// </summary>
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию.
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось найти Сканеру. Проверьте включен ли сканер, припарен к устройству и находится в зоне досягаемости..
        /// </summary>
        public static string DeviseIsNotFound {
            get {
                return ResourceManager.GetString("DeviseIsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Готово.
        /// </summary>
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано имя сканера. Откройте это приложение на компьютере, найдите в сетевом окружении сканер и подключитесь к нему..
        /// </summary>
        public static string DontHaveNameScanner {
            get {
                return ResourceManager.GetString("DontHaveNameScanner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка обновлений....
        /// </summary>
        public static string DownloadingUpdates {
            get {
                return ResourceManager.GetString("DownloadingUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ЭП.
        /// </summary>
        public static string DS {
            get {
                return ResourceManager.GetString("DS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Email.
        /// </summary>
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Далее.
        /// </summary>
        public static string Enter {
            get {
                return ResourceManager.GetString("Enter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ДАЛЕЕ.
        /// </summary>
        public static string EnterCaps {
            get {
                return ResourceManager.GetString("EnterCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите логин и пароль.
        /// </summary>
        public static string EnterLoginAndPassword {
            get {
                return ResourceManager.GetString("EnterLoginAndPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите ваш e-mail.
        /// </summary>
        public static string EnterYourMail {
            get {
                return ResourceManager.GetString("EnterYourMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите телефонный номер.
        /// </summary>
        public static string EnterYourPhone {
            get {
                return ResourceManager.GetString("EnterYourPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при открытии ключа....
        /// </summary>
        public static string ErrorWhileKeyOpening {
            get {
                return ResourceManager.GetString("ErrorWhileKeyOpening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Э.ц.
        /// </summary>
        public static string ES {
            get {
                return ResourceManager.GetString("ES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устанавливается безопасное соединение с сервером....
        /// </summary>
        public static string EstablishingSecureConnection {
            get {
                return ResourceManager.GetString("EstablishingSecureConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В случае возникновения проблем с работой приложения отправьте лог-файлы с сообщением о возникшей проблеме.
        ///По завершении операции необходимо перезапустить приложение..
        /// </summary>
        public static string ExceptionInfoText {
            get {
                return ResourceManager.GetString("ExceptionInfoText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение:.
        /// </summary>
        public static string Execution {
            get {
                return ResourceManager.GetString("Execution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выйти.
        /// </summary>
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно хотите выйти?.
        /// </summary>
        public static string ExitSure {
            get {
                return ResourceManager.GetString("ExitSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт настроек подключений.
        /// </summary>
        public static string ExportConnections {
            get {
                return ResourceManager.GetString("ExportConnections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при экспорте.
        /// </summary>
        public static string ExportFailed {
            get {
                return ResourceManager.GetString("ExportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт/импорт..
        /// </summary>
        public static string ExportImport {
            get {
                return ResourceManager.GetString("ExportImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки успешно экспортированы.
        /// </summary>
        public static string ExportSucceed {
            get {
                return ResourceManager.GetString("ExportSucceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл сохранен:.
        /// </summary>
        public static string FileSavedIn {
            get {
                return ResourceManager.GetString("FileSavedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Интерактивное приложение для
        ///Android и iOS на MonoTouch и Xamarin.Forms
        ///.
        /// </summary>
        public static string FirstGreetingsLine {
            get {
                return ResourceManager.GetString("FirstGreetingsLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вспышка.
        /// </summary>
        public static string Flash {
            get {
                return ResourceManager.GetString("Flash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не могу вспомнить пароль.
        /// </summary>
        public static string ForgotPasswordQuestion {
            get {
                return ResourceManager.GetString("ForgotPasswordQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вперед.
        /// </summary>
        public static string Forward {
            get {
                return ResourceManager.GetString("Forward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановить пароль.
        /// </summary>
        public static string GetPassBy {
            get {
                return ResourceManager.GetString("GetPassBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключ:.
        /// </summary>
        public static string HardwareKey {
            get {
                return ResourceManager.GetString("HardwareKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь нет Skype.
        /// </summary>
        public static string HasNoSkypeHere {
            get {
                return ResourceManager.GetString("HasNoSkypeHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Час.
        /// </summary>
        public static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Импорт подключений.
        /// </summary>
        public static string ImportConnections {
            get {
                return ResourceManager.GetString("ImportConnections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при импорте.
        /// </summary>
        public static string ImportFailed {
            get {
                return ResourceManager.GetString("ImportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки успешно импортированы.
        ///К сожалению, в текущем приложении они пока невидимы. Чтобы посмотреть устанавливаемые подключения подождите немного, пока синхронизируются ваши настройки (в противном случае потом придется переустановить приложение), как только настройки заработают, вы сможете их увидеть..
        /// </summary>
        public static string ImportSucceed {
            get {
                return ResourceManager.GetString("ImportSucceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно соединиться с сервером: введены неверные учетные данные авторизации..
        /// </summary>
        public static string IncorrectLoginOrPassword {
            get {
                return ResourceManager.GetString("IncorrectLoginOrPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Инициализация....
        /// </summary>
        public static string Initialization {
            get {
                return ResourceManager.GetString("Initialization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработчик SSL ошибок.
        /// </summary>
        public static string InsecureSSLHander {
            get {
                return ResourceManager.GetString("InsecureSSLHander", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка новой версии приложения из.
        /// </summary>
        public static string InstallNewVersionOfApplicationFrom {
            get {
                return ResourceManager.GetString("InstallNewVersionOfApplicationFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Согласен с рисками.
        /// </summary>
        public static string IUnderstand {
            get {
                return ResourceManager.GetString("IUnderstand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прямо сейчас.
        /// </summary>
        public static string JustNow {
            get {
                return ResourceManager.GetString("JustNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключ.
        /// </summary>
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка....
        /// </summary>
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход.
        /// </summary>
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Эл. почта.
        /// </summary>
        public static string LoginEmail {
            get {
                return ResourceManager.GetString("LoginEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на СМС.
        /// </summary>
        public static string LoginSms {
            get {
                return ResourceManager.GetString("LoginSms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На почту.
        /// </summary>
        public static string LoginToEmail {
            get {
                return ResourceManager.GetString("LoginToEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выгрузка логов.
        /// </summary>
        public static string LogUpload {
            get {
                return ResourceManager.GetString("LogUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Потеря соединения со сканером..
        /// </summary>
        public static string LostConnectionToTheScanner {
            get {
                return ResourceManager.GetString("LostConnectionToTheScanner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сообщение.
        /// </summary>
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минута.
        /// </summary>
        public static string Minute {
            get {
                return ResourceManager.GetString("Minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Логи мобильного приложения.
        /// </summary>
        public static string MobileEventsLog {
            get {
                return ResourceManager.GetString("MobileEventsLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Месяц.
        /// </summary>
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Апр.
        /// </summary>
        public static string MonthApr {
            get {
                return ResourceManager.GetString("MonthApr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Авг.
        /// </summary>
        public static string MonthAug {
            get {
                return ResourceManager.GetString("MonthAug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дек.
        /// </summary>
        public static string MonthDec {
            get {
                return ResourceManager.GetString("MonthDec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фев.
        /// </summary>
        public static string MonthFeb {
            get {
                return ResourceManager.GetString("MonthFeb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Янв.
        /// </summary>
        public static string MonthJan {
            get {
                return ResourceManager.GetString("MonthJan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Июл.
        /// </summary>
        public static string MonthJul {
            get {
                return ResourceManager.GetString("MonthJul", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Июн.
        /// </summary>
        public static string MonthJun {
            get {
                return ResourceManager.GetString("MonthJun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Март.
        /// </summary>
        public static string MonthMar {
            get {
                return ResourceManager.GetString("MonthMar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Май.
        /// </summary>
        public static string MonthMay {
            get {
                return ResourceManager.GetString("MonthMay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ноя.
        /// </summary>
        public static string MonthNov {
            get {
                return ResourceManager.GetString("MonthNov", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Окт.
        /// </summary>
        public static string MonthOct {
            get {
                return ResourceManager.GetString("MonthOct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сен.
        /// </summary>
        public static string MonthSep {
            get {
                return ResourceManager.GetString("MonthSep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для входа в приложение необходимо указать SSL сертификат..
        /// </summary>
        public static string NeedEstablishSecureConnection {
            get {
                return ResourceManager.GetString("NeedEstablishSecureConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нужно перезапустить приложение, чтобы применить изменения.
        /// </summary>
        public static string NeedReloadApp {
            get {
                return ResourceManager.GetString("NeedReloadApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый пароль:.
        /// </summary>
        public static string NewPassword {
            get {
                return ResourceManager.GetString("NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Документ не может быть подписан. Отсутствуют данные для подписи..
        /// </summary>
        public static string NoDataForSign {
            get {
                return ResourceManager.GetString("NoDataForSign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для этого сервера действия программы не имеют лицензии....
        /// </summary>
        public static string NoLicenseMessage {
            get {
                return ResourceManager.GetString("NoLicenseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В данном приложении отсутствует функционал EUSign..
        /// </summary>
        public static string NoModule {
            get {
                return ResourceManager.GetString("NoModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет подключения к сети. Проверьте настройки: Режим полета включен, или подключение недоступно.
        /// </summary>
        public static string NoNetworkConnection {
            get {
                return ResourceManager.GetString("NoNetworkConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан.
        /// </summary>
        public static string NotSpecified {
            get {
                return ResourceManager.GetString("NotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан.
        /// </summary>
        public static string NotSpecifiedLower {
            get {
                return ResourceManager.GetString("NotSpecifiedLower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на (не указан).
        /// </summary>
        public static string NotSpecifiedM {
            get {
                return ResourceManager.GetString("NotSpecifiedM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ok.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старый пароль:.
        /// </summary>
        public static string OldPassword {
            get {
                return ResourceManager.GetString("OldPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оператор.
        /// </summary>
        public static string Operator {
            get {
                return ResourceManager.GetString("Operator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на или.
        /// </summary>
        public static string OrLower {
            get {
                return ResourceManager.GetString("OrLower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на или войти на сайт.
        /// </summary>
        public static string OrSignInBy {
            get {
                return ResourceManager.GetString("OrSignInBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль успешно изменен..
        /// </summary>
        public static string PasswordChanged {
            get {
                return ResourceManager.GetString("PasswordChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль на.
        /// </summary>
        public static string PasswordFrom {
            get {
                return ResourceManager.GetString("PasswordFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановление пароля для работы с сервером запрещено..
        /// </summary>
        public static string PasswordRecoveryForbidden {
            get {
                return ResourceManager.GetString("PasswordRecoveryForbidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароли не совпадают..
        /// </summary>
        public static string PasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDoNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправка пароля....
        /// </summary>
        public static string PasswordSending {
            get {
                return ResourceManager.GetString("PasswordSending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль на почту.
        /// </summary>
        public static string PasswordToEmail {
            get {
                return ResourceManager.GetString("PasswordToEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка пароля....
        /// </summary>
        public static string PasswordVerification {
            get {
                return ResourceManager.GetString("PasswordVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер телефона.
        /// </summary>
        public static string PhoneNumber {
            get {
                return ResourceManager.GetString("PhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор фотографии не поддерживается.
        /// </summary>
        public static string PickPhotoNotSupported {
            get {
                return ResourceManager.GetString("PickPhotoNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Видео выбор не поддерживается.
        /// </summary>
        public static string PickVideoNotSupported {
            get {
                return ResourceManager.GetString("PickVideoNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Play market.
        /// </summary>
        public static string PlayMarket {
            get {
                return ResourceManager.GetString("PlayMarket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт.
        /// </summary>
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства.
        /// </summary>
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чтение ключей....
        /// </summary>
        public static string ReadingHardwareKeys {
            get {
                return ResourceManager.GetString("ReadingHardwareKeys", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переподключите аппаратный ключ и выберите нужную опцию в типе авторизации ниже.
        /// </summary>
        public static string ReconnectHardwareKeyAndSpecify {
            get {
                return ResourceManager.GetString("ReconnectHardwareKeyAndSpecify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистрация.
        /// </summary>
        public static string Registration {
            get {
                return ResourceManager.GetString("Registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для смены языка перезагрузите приложение.
        /// </summary>
        public static string ReloadAppToChangeLang {
            get {
                return ResourceManager.GetString("ReloadAppToChangeLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запомнить меня.
        /// </summary>
        public static string RememberMe {
            get {
                return ResourceManager.GetString("RememberMe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запомнить пароль.
        /// </summary>
        public static string RememberPassword {
            get {
                return ResourceManager.GetString("RememberPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Повторить.
        /// </summary>
        public static string Repeat {
            get {
                return ResourceManager.GetString("Repeat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ответственный.
        /// </summary>
        public static string Responsible {
            get {
                return ResourceManager.GetString("Responsible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Корневой каталог.
        /// </summary>
        public static string RootDirectory {
            get {
                return ResourceManager.GetString("RootDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Безопасный режим.
        /// </summary>
        public static string SafeMode {
            get {
                return ResourceManager.GetString("SafeMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить в файл.
        /// </summary>
        public static string SaveInFile {
            get {
                return ResourceManager.GetString("SaveInFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканируемый код пуст..
        /// </summary>
        public static string ScannedCodeIsEmpty {
            get {
                return ResourceManager.GetString("ScannedCodeIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканер спит. Выйдите из режима пробуждения и нажмите Подключиться снова..
        /// </summary>
        public static string ScannerIsSleeping {
            get {
                return ResourceManager.GetString("ScannerIsSleeping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение сканера прошло успешно..
        /// </summary>
        public static string ScannerSucsessfullyConnected {
            get {
                return ResourceManager.GetString("ScannerSucsessfullyConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование....
        /// </summary>
        public static string ScanQR {
            get {
                return ResourceManager.GetString("ScanQR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наведите камеру телефона на QR-код в окошке выше.
        /// </summary>
        public static string ScanUpperHint {
            get {
                return ResourceManager.GetString("ScanUpperHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск....
        /// </summary>
        public static string SearchEllipsis {
            get {
                return ResourceManager.GetString("SearchEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кроссплатформенное мобильное решение для систем 1С:Предприятие 8.
        /// </summary>
        public static string SecondGreetingsLine {
            get {
                return ResourceManager.GetString("SecondGreetingsLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение клиента к серверу защищенного канала.
        /// </summary>
        public static string SecureConnection {
            get {
                return ResourceManager.GetString("SecureConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер защищенного канала.
        /// </summary>
        public static string SecureGateway {
            get {
                return ResourceManager.GetString("SecureGateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт сервера защищенного канала.
        /// </summary>
        public static string SecureGatewayPort {
            get {
                return ResourceManager.GetString("SecureGatewayPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать.
        /// </summary>
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправить еще раз.
        /// </summary>
        public static string SendAgainQuestion {
            get {
                return ResourceManager.GetString("SendAgainQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправить на почту.
        /// </summary>
        public static string SendByEmail {
            get {
                return ResourceManager.GetString("SendByEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправка в полном формате....
        /// </summary>
        public static string SendingCrashReport {
            get {
                return ResourceManager.GetString("SendingCrashReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поделиться.
        /// </summary>
        public static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Войти с помощью.
        /// </summary>
        public static string SignInBy {
            get {
                return ResourceManager.GetString("SignInBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Войти в сервис с помощью данных хранящихся на USB-ключе?.
        /// </summary>
        public static string SignInByDSQuestion {
            get {
                return ResourceManager.GetString("SignInByDSQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтвердите вход.
        /// </summary>
        public static string SignInConfirmation {
            get {
                return ResourceManager.GetString("SignInConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход....
        /// </summary>
        public static string SigningIn {
            get {
                return ResourceManager.GetString("SigningIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SMS.
        /// </summary>
        public static string Sms {
            get {
                return ResourceManager.GetString("Sms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ввести вручную.
        /// </summary>
        public static string SpecifyManually {
            get {
                return ResourceManager.GetString("SpecifyManually", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо ввести пароль.
        /// </summary>
        public static string SpecifyPassword {
            get {
                return ResourceManager.GetString("SpecifyPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите условие....
        /// </summary>
        public static string SpecifyTerm {
            get {
                return ResourceManager.GetString("SpecifyTerm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо указать адрес сервера.
        /// </summary>
        public static string SpecifyWebServiceUrl {
            get {
                return ResourceManager.GetString("SpecifyWebServiceUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка пройдена успешно..
        /// </summary>
        public static string SuccessfullyChecked {
            get {
                return ResourceManager.GetString("SuccessfullyChecked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение удалось успешно..
        /// </summary>
        public static string SuccessfullyConnected {
            get {
                return ResourceManager.GetString("SuccessfullyConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на К сожалению, на этом устройстве, вы не можете сделать снимок.
        /// </summary>
        public static string TakePhotoNotSupported {
            get {
                return ResourceManager.GetString("TakePhotoNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на К сожалению, на этом устройстве, вы не можете записать видео. .
        /// </summary>
        public static string TakeVideoNotSupported {
            get {
                return ResourceManager.GetString("TakeVideoNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на временный пароль не верен..
        /// </summary>
        public static string TempPasswordIsIncorrect {
            get {
                return ResourceManager.GetString("TempPasswordIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Условие.
        /// </summary>
        public static string Term {
            get {
                return ResourceManager.GetString("Term", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приложение может быть запущено только из контекста конфигурации. Перейдите в раздел меню Сервис -&gt; 1С:Предприятие -&gt; Настройка мобильного приложения. Там отображается строка подключения вида http://ip-адрес:port/base и пользователь, для подключения. .
        /// </summary>
        public static string TheApplicationCanBeRunOnlyAtSubject {
            get {
                return ResourceManager.GetString("TheApplicationCanBeRunOnlyAtSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует Bluetooth..
        /// </summary>
        public static string ThereIsNoBluetooth {
            get {
                return ResourceManager.GetString("ThereIsNoBluetooth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заголовок:.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сегодня.
        /// </summary>
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно подключиться к серверу приложения..
        /// </summary>
        public static string UnableConnectToServer {
            get {
                return ResourceManager.GetString("UnableConnectToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выгрузке лога возникла ошибка..
        /// </summary>
        public static string UploadLogError {
            get {
                return ResourceManager.GetString("UploadLogError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Используйте новую версию приложения, так как с сервера получена команда на обновление..
        /// </summary>
        public static string UseNewVersionOfApplication {
            get {
                return ResourceManager.GetString("UseNewVersionOfApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя:.
        /// </summary>
        public static string UserLogin {
            get {
                return ResourceManager.GetString("UserLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль пользователя:.
        /// </summary>
        public static string UserPassword {
            get {
                return ResourceManager.GetString("UserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить сертификат для подписи. Ошибка проверки..
        /// </summary>
        public static string VerificationError {
            get {
                return ResourceManager.GetString("VerificationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия.
        /// </summary>
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес сервера:.
        /// </summary>
        public static string WebServiceUrl {
            get {
                return ResourceManager.GetString("WebServiceUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пт.
        /// </summary>
        public static string WeekFri {
            get {
                return ResourceManager.GetString("WeekFri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пн.
        /// </summary>
        public static string WeekMon {
            get {
                return ResourceManager.GetString("WeekMon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сб.
        /// </summary>
        public static string WeekSat {
            get {
                return ResourceManager.GetString("WeekSat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вс.
        /// </summary>
        public static string WeekSun {
            get {
                return ResourceManager.GetString("WeekSun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чт.
        /// </summary>
        public static string WeekThu {
            get {
                return ResourceManager.GetString("WeekThu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вт.
        /// </summary>
        public static string WeekTue {
            get {
                return ResourceManager.GetString("WeekTue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ср.
        /// </summary>
        public static string WeekWed {
            get {
                return ResourceManager.GetString("WeekWed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добро пожаловать!.
        /// </summary>
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Windows store.
        /// </summary>
        public static string WindowsStore {
            get {
                return ResourceManager.GetString("WindowsStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указан неверный email..
        /// </summary>
        public static string WrongEmail {
            get {
                return ResourceManager.GetString("WrongEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный адрес сервера..
        /// </summary>
        public static string WrongUrl {
            get {
                return ResourceManager.GetString("WrongUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Год.
        /// </summary>
        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Да.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вчера.
        /// </summary>
        public static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заполните все поля..
        /// </summary>
        public static string YouMustFillAllFields {
            get {
                return ResourceManager.GetString("YouMustFillAllFields", resourceCulture);
            }
        }
    }
}
