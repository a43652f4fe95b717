namespace KeysManager
{
    using System;

    /// <summary>
    /// Пользовательские данные, хранящиеся на ключе.
    /// </summary>
    public static class secretDATA
    {
        /// <summary>
        /// Нестандартный код пользователя 8 байт.
        /// </summary>
        public static readonly byte[] NewSecretPin = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Нестандартный пароль
        /// </summary>
        public static readonly byte[] SecretPass = (new Guid("{00000000-0000-0000-0000-000000000000}")).ToByteArray();
    }
}
