namespace KeysManager
{
    /// <summary>
    /// Пользовательские данные, хранящиеся на ключе.
    /// </summary>
    public static class userDATA
    {
        /// <summary>
        /// Новый код пользователя 8 байт.
        /// </summary>
        public static readonly byte[] NewUserPin = new byte[8] { (byte)'1', (byte)'1', (byte)'1', (byte)'1', (byte)'1', (byte)'1', (byte)'1', (byte)'1' };

        /// <summary>
        /// Имя пароля
        /// </summary>
        public static readonly string x0001 = "0001";
        /// <summary>
        /// Имя открытого ключа
        /// </summary>
        public static readonly string x0002 = "0002";
        /// <summary>
        /// Имя информации о компании
        /// </summary>
        public static readonly string x0003 = "0003";

        /// <summary>
        /// 001 - Программный модуль получения пароля
        /// </summary>
        public static readonly string a001 = "a001";

        /// <summary>
        /// 002 - Программный модуль кодирования строк
        /// </summary>
        public static readonly string a002 = "a002";

        /// <summary>
        /// 003 - Программный модуль декодирования строк
        /// </summary>
        public static readonly string a003 = "a003";
    }
}
