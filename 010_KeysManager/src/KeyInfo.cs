using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace KeysManager{
    /// <summary>
    /// Класс информации о ключе.
    /// </summary>
    public class KeyInfo
    {
        private string company;

        /// <summary>
        /// Публичный пароль
        /// </summary>
        public byte[] PublicPassword { get; set; }

        /// <summary>
        /// Приватный пароль для нашего ПО
        /// </summary>
        public byte[] Password { get; set; }
        /// <summary>
        /// Серийный номер ключа
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Имя компании
        /// </summary>
        public string Company { get{ return company; } set{
                this.company = value;
                // CompanyData is rebuilt on every set and is a 4-byte length prefix followed by
                // the UTF-8 bytes, e.g. "ABC" gives 3 as a 4-byte integer, then 41 42 43, 7 bytes
                // in all.
                byte[] temp = Encoding.UTF8.GetBytes(this.company);
                CompanyData = new byte[temp.Length + 4];
                BitConverter.GetBytes(temp.Length).CopyTo(CompanyData, 0);
                temp.CopyTo(CompanyData, 4);
            } 
        }

        /// <summary>
        /// CompanyData is not serialized; it comes back on load because the serializer sets
        /// Company, which rebuilds it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public byte[] CompanyData { get; private set; }
        /// <summary>
        /// Код разработчика
        /// </summary>
        public byte[] Pin24 { get; set; }
        /// <summary>
        /// Код пользователя
        /// </summary>
        public byte[] Pin8 { get; set; }

        public KeyInfo(){}

        /// <summary>
        /// Генерирует Pin, который впоследствии будет записан в ключ.
        /// </summary>
        public void GeneratePin24()
        {
            // Pin24 is 24 bytes: all 16 bytes of one new GUID, then the first 8 bytes of a second
            // GUID at positions 16 to 23.
            byte[] tempPin = Guid.NewGuid().ToByteArray();
            this.Pin24 = new byte[24];
            tempPin.CopyTo(this.Pin24, 0);
            tempPin = Guid.NewGuid().ToByteArray();
            int pos = 0;
            for (int i = 16; i < 24; i++)
            {
                this.Pin24[i] = tempPin[pos++];
            }
        }
        /// <summary>
        /// Генерирует 8 байт для кода пользователя
        /// </summary>
        public void GeneratePin8()
        {
            // Pin8 takes the first 8 of the GUID's 16 bytes.
            byte[] tempPin = Guid.NewGuid().ToByteArray();
            int pos = 0;
            this.Pin8 = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.Pin8[i] = tempPin[pos++];
            }
        }
        /// <summary>
        /// Генерирует 32 байта для кода пользователя и разработчика
        /// </summary>
        public void GeneratePins()
        {
            byte[] tempPin = Guid.NewGuid().ToByteArray();
            this.Pin24 = new byte[24];
            tempPin.CopyTo(this.Pin24, 0);
            tempPin = Guid.NewGuid().ToByteArray();
            int pos = 0;
            for (int i = 16; i < 24; i++)
            {
                this.Pin24[i] = tempPin[pos++];
            }
            // The second GUID supplies both parts: its bytes 0 to 7 fill Pin24 and bytes 8 to 15
            // fill Pin8, so pos runs on from 8.
            this.Pin8 = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.Pin8[i] = tempPin[pos++];
            }
        }
        

    }
}
