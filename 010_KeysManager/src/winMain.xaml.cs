namespace KeysManager
{
    using ControlLibrary.Popups;
    using ControlLibrary.Popups.MessageBox;
    using Microsoft.Win32;
    using SenseLock;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using Window = System.Windows.Window;

    /// <summary>
    /// Interaction logic for winMain.xaml
    /// </summary>
    public partial class winMain : Window
    {
        //Код пользователя по умолчанию (8 байт)
        private static readonly byte[] UserDefaultPin = new byte[] { (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8' };
        //Код разработчика по умолчанию (24 байта)
        private static readonly byte[] AdminDefaultPin = new byte[] { (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8' };


        private static List<KeyInfo> data;


        public winMain()
        {
            InitializeComponent();

            #region Загрузка данных
            try
            {
                using (StreamReader rdr = new StreamReader("Data", Encoding.UTF8))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<KeyInfo>));
                    data = (List<KeyInfo>)ser.Deserialize(rdr);
                    rdr.Close();
                }
            }
            catch (Exception)
            {
                data = new List<KeyInfo>();
                SaveData();
            }

            #endregion
            
        }
        /// <summary>
        /// Нажали кнопку запрограммировать ключи
        /// </summary>
        private void btnMakeKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(tbCompanyName.Text))
                {
                    MessageDialog.ShowWarning("Введите наименование компании.");
                    return;
                }

                if(MessageDialog.Show("Вставьте ключи.", "Программирование ключей", MessageDialogButton.OkCancel) != MessageDialogResult.Ok) return;

                //Чистим консоль
                ClearConsole();
                

                //Готовим ключи
                DoPrepareKeys(tbCompanyName.Text, false);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Программируем новый ключ публикатора
        /// </summary>
        private void btnMakePublicatorKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Чистим консоль
                ClearConsole();

                //Готовим ключи
                DoPrepareKeys("PUBLICATOR", true);
            }
            finally
            {
                IsEnabled = true;
            }
        }
        /// <summary>
        /// Пытаемся сбросить настройки ключа
        /// </summary>
        private void btnClearKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Чистим консоль
                ClearConsole();

                //Пытаемся сбросить ключи
                ResetKeys();
            }
            finally
            {
                IsEnabled = true;
            }

        }
        #region Поток потребления логов консоли
        private void AppConsoleWrite(string str)
        {
            tbLog.Text += str;
            tbLog.ScrollToEnd();
        }
        private void ConsoleWrite(string str)
        {
            Application.Current.Dispatcher.Invoke(new Action<string>(AppConsoleWrite), System.Windows.Threading.DispatcherPriority.Normal, new object[] { str });
        }
        private void ConsoleWriteLine(string str)
        {
            ConsoleWrite(str + '\n');
        }

        private void ClearConsole()
        {
            //Чистим консоль
            tbLog.Clear();
        }

        #endregion


        /// <summary>
        /// Сохранить данные ключей и статистику
        /// </summary>
        private static void SaveData()
        {
            //Запись в xml
            StreamWriter wr = null;
            try
            {
                using (wr = new StreamWriter("Data", false, Encoding.UTF8))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<KeyInfo>));
                    ser.Serialize(wr, data);
                    wr.Close();
                }
            }
            catch (Exception)
            {
                if (wr != null) wr.Close();
            }
            finally
            {
                if (wr != null) wr.Close();
            }
        }

        #region Методы устройства
        /// <summary>
        /// Подготовить новый ключ
        /// </summary>
        /// <param name="company">Указываемая при активации компания</param>
        /// <param name="isPublicator">Для публикации = true, для администрирования или локального запуска = false</param>
        private void DoPrepareKeys(string company, bool isPublicator)
        {
            try
            {
                string logHeader = isPublicator ? "Программирование ключей публикации" : "Программирование ключей защиты";
                while (true)
                {

                    //Перечисляем ключи
                    IList<SenseLockDevice> devices = SenseLockDevice.GetConnectedDevices();

                    //Если не нашли ни одного ключа
                    if (devices.Count == 0)
                    {
                        if (MessageDialog.AskQuestion("Ключи не обнаружены. Желаете вставить ключи?", logHeader, MessageDialogButton.YesNo) == MessageDialogResult.No)
                        {
                            break;

                        }
                        continue;
                    }

                    //Обнаружили
                    if (MessageDialog.AskQuestion(String.Format("Обнаружено {0} ключей.\nСейчас будет предпринята попытка их запрограммировать.\nПродолжить?", devices.Count), logHeader, MessageDialogButton.YesNo) == MessageDialogResult.No)
                    {
                        break;
                    }

                    if(isPublicator) ConsoleWriteLine("--- ПРОГРАММИРОВАНИЕ КЛЮЧЕЙ ПУБЛИКАЦИИ ---");
                    else ConsoleWriteLine("--- ПРОГРАММИРОВАНИЕ КЛЮЧЕЙ ЗАЩИТЫ ---");
                    ConsoleWriteLine(String.Format("Обнаружено {0} ключей.", devices.Count));
                    //Статистика - количество успешно запрограммированных ключей
                    int succesfulWrite = 0;
                    //Статистика - количество обработанных ключей
                    int processedWrite = 0;

                    //Изображаем прогресс
                    ProgressBarDialog.Show("Идёт программирование ключей. НЕ ВЫТАСКИВАЙТЕ КЛЮЧИ!");
                    ProgressBarDialog.Add(processedWrite, devices.Count, "Программирование ключа...");


                    //Продолжаем программирование
                    foreach (SenseLockDevice sd in devices)
                    {
                        processedWrite++;
                        //Открываем ключ для программирования
                        try
                        {
                            ConsoleWrite(String.Format("Открываем ключ #{0}...", processedWrite));
                            KeyInfo old = null;
                            bool lastOperationResult = sd.Open(true);
                            //Если открыли ключ
                            if (lastOperationResult)
                            {
                                ConsoleWriteLine("открыт");

                                ConsoleWrite("Серийный номер: ");

                                //Считываем серийный номер
                                sd.ReadDetails();
                                string deviceSerialNumber = sd.SerialNumber;
                                ConsoleWriteLine(deviceSerialNumber);

                                //Если ключ уже был инициализирован - получаем старый код разработчика
                                byte[] oldCurDirAdminPin = AdminDefaultPin;

                                //Добавляем информацию
                                old = data.Find((KeyInfo o) => o.SerialNumber == deviceSerialNumber);
                                bool isNewInfoneed = old == null;
                                if (isNewInfoneed)
                                {
                                    old = new KeyInfo();
                                    old.Pin8 = userDATA.NewUserPin;
                                    old.SerialNumber = deviceSerialNumber;
                                    old.PublicPassword = Guid.NewGuid().ToByteArray();
                                }
                                else
                                {
                                    oldCurDirAdminPin = old.Pin24;
                                }
                                old.Company = company;
                                old.Password = secretDATA.SecretPass;
                                if (isPublicator)
                                {
                                    old.Pin8 = secretDATA.NewSecretPin;
                                }
                                old.GeneratePin24();

                                //Удаляем корневой каталог
                                ConsoleWriteLine("Проверяем наличие корневого каталога...");
                                if (sd.ChangeCurrentDir("\\"))
                                {
                                    ConsoleWrite("Каталог обнаружен. Авторизация...");
                                    lastOperationResult = sd.Authorize(true, oldCurDirAdminPin);
                                    if (lastOperationResult) {
                                        ConsoleWriteLine("готово");
                                        ConsoleWrite("Удаление корневого каталога...");
                                        lastOperationResult = sd.DeleteRootDir();
                                    }
                                    if(lastOperationResult) {
                                        ConsoleWriteLine("готово");
                                    }

                                }
                                else
                                {
                                    ConsoleWriteLine("Каталог не обнаружен.");
                                }


                                //Пытаемся сбросить ключ
                                if (lastOperationResult)
                                {
                                    ConsoleWrite("Сброс ключа...");
                                    lastOperationResult = sd.Reset();
                                }
                                if (lastOperationResult)
                                {
                                    ConsoleWriteLine("готово");
                                    ConsoleWrite("Создание структуры каталогов...");
                                    lastOperationResult = sd.CreateRootDir();
                                }
                                if(lastOperationResult) {
                                    lastOperationResult = sd.ChangeCurrentDir("\\");
                                }
                                //Меняем PIN пользователя
                                if (lastOperationResult)
                                {
                                    ConsoleWriteLine("готово");
                                    ConsoleWrite("Изменение кода пользователя...");
                                    lastOperationResult = sd.ChangePin(false, UserDefaultPin, old.Pin8);
                                }
                                if (lastOperationResult) {
                                    ConsoleWrite("проверка...");
                                    lastOperationResult = sd.Authorize(true, AdminDefaultPin);
                                }
                                //Меняем PIN разработчика
                                if (lastOperationResult)
                                {
                                    ConsoleWriteLine("готово");
                                    ConsoleWrite("Изменение кода разработчика...");
                                    lastOperationResult = sd.ChangePin(true, AdminDefaultPin, old.Pin24);
                                }
                                //Записываем данные о пользователе
                                if (lastOperationResult)
                                {
                                    ConsoleWriteLine("готово");
                                    if (isNewInfoneed) data.Add(old);
                                    SaveData();

                                    ConsoleWrite("Запись информации о клиенте...");
                                    //Записываем пароль
                                    lastOperationResult = sd.WriteFile(userDATA.x0001, old.Password, 9);
                                    //Записываем ключ доступа для публикации
                                    lastOperationResult &= sd.WriteFile(userDATA.x0002, old.PublicPassword, 9);
                                    //Информацию о компании ...
                                    lastOperationResult &= sd.WriteFile(userDATA.x0003, old.CompanyData, 9);

                                    //Программные ключи
                                    using (FileStream str = new FileStream("getPassword.bin", FileMode.Open))
                                    {
                                        BinaryReader rd = new BinaryReader(str);
                                        byte[] fileBytes = new byte[str.Length];
                                        rd.Read(fileBytes, 0, (int)str.Length);
                                        sd.WriteFile(userDATA.a001, fileBytes, 8);
                                    }
                                    using (FileStream str = new FileStream("encodeStrings.bin", FileMode.Open))
                                    {
                                        BinaryReader rd = new BinaryReader(str);
                                        byte[] fileBytes = new byte[str.Length];
                                        rd.Read(fileBytes, 0, (int)str.Length);
                                        sd.WriteFile(userDATA.a002, fileBytes, 8);
                                    }
                                    using (FileStream str = new FileStream("decodeString.bin", FileMode.Open))
                                    {
                                        BinaryReader rd = new BinaryReader(str);
                                        byte[] fileBytes = new byte[str.Length];
                                        rd.Read(fileBytes, 0, (int)str.Length);
                                        sd.WriteFile(userDATA.a003, fileBytes, 8);
                                    }

#if !DEBUG
                                    sd.SetAccessModeHID(true);
#endif
                                }
                                if (lastOperationResult)
                                {
                                    ConsoleWriteLine("готово");
                                    sd.LedBlink();
                                    succesfulWrite++;
                                }
                                //Если что-то не так
                                if (!lastOperationResult)
                                {
                                    ConsoleWriteLine(String.Format("Ошибка {1}- {0}", sd.LastResponse, sd.LastResponseCode));
                                }
                                //Закрываем ключ
                                sd.Close();
                                ConsoleWriteLine("Ключ закрыт");
                            }
                        }
                        catch (Exception ef)
                        {
                            if (sd.Opened) sd.Close();
                            throw ef;
                        }
                        //Значение прогрессбара
                        ProgressBarDialog.Value = processedWrite;
                    }
                    ProgressBarDialog.Remove();
                    ProgressBarDialog.Hide();
                    if (MessageDialog.AskQuestion(String.Format("Запрограммировано {0} ключей из {1} обнаруженных.\nВытащите ключи, у которых мигает светодиод.\nЕсли хотите запрограммировать ещё ключи, вставьте их в USB-разъёмы и нажмите \"Да\", чтобы завершить процесс программирования нажмите \"Нет\".", succesfulWrite, processedWrite), logHeader, MessageDialogButton.YesNo) == MessageDialogResult.No)
                    {
                        break;
                    }
                }
                
            }
            catch (Exception e)
            {
                ConsoleWriteLine(String.Format("Ошибка: {0}", e.Message));
                ProgressBarDialog.Remove();
                ProgressBarDialog.Hide();
                MessageDialog.ShowError("При программировании ключей возникла ошибка.");
            }
            finally
            {
                ProgressBarDialog.Remove();
                ProgressBarDialog.Hide();
            }

        }
        /// <summary>
        /// Удалить информацию о ключах
        /// </summary>
        private void ResetKeys()
        {
            try
            {
                //Перечисляем ключи
                IList<SenseLockDevice> devices = SenseLockDevice.GetConnectedDevices();

                //Если не нашли ни одного ключа
                if (devices.Count == 0)
                {
                    MessageDialog.ShowWarning("Ключи не обнаружены.");
                    return;
                }

                //Обнаружили
                if (MessageDialog.AskQuestion(String.Format("Обнаружено {0} ключей.\nВНИМАНИЕ! Сейчас будет предпринята попытка их сброса.\nВы уверены, что хотите продолжить?", devices.Count), "ВНИМАНИЕ", MessageDialogButton.YesNo) == MessageDialogResult.No)
                {
                    return;
                }

                ConsoleWriteLine("--- СБРОС КЛЮЧЕЙ ---");
                ConsoleWriteLine(String.Format("Обнаружено {0} ключей.", devices.Count));
                //Статистика - количество обработанных ключей
                int processedKeysCount = 0;
                //Статистика - количество успешно сброшеных ключей
                int succesfulWrite = 0;


                //Изображаем прогресс
                ProgressBarDialog.Show("Идёт процесс сброса ключей. НЕ ВЫТАСКИВАЙТЕ КЛЮЧИ!");
                ProgressBarDialog.Add(processedKeysCount, devices.Count, "Сброс ключа...");

                //Продолжаем сброс
                foreach (SenseLockDevice sd in devices)
                {
                    //Увеличиваем количество обработанных ключей
                    processedKeysCount++;
                    //Открываем ключ для сброса
                    try
                    {
                        ConsoleWrite(String.Format("Открываем ключ #{0}...", processedKeysCount));
                        KeyInfo ki = null;
                        //Результат последней операции
                        bool lastOperationResult = sd.Open(true);
                        if (lastOperationResult)
                        {                        
                            ConsoleWriteLine("открыт");

                            ConsoleWrite("Серийный номер...");
                            //Считываем серийный номер
                            sd.ReadDetails();
                            string deviceSerialNumber = sd.SerialNumber;
                            ConsoleWriteLine(deviceSerialNumber);

                            //Получаем запись этого ключа из базы данных
                            ki = data.FirstOrDefault((KeyInfo k) => k.SerialNumber == deviceSerialNumber);
                            //Если записи о ключе нет
                            if (ki == null)
                            {
                                sd.Close();
                                ConsoleWriteLine(String.Format("Ключ с серийным номером {0} не обнаружен в базе данных. Ключ закрыт.", deviceSerialNumber));
                                continue;
                            }
                            ConsoleWrite("Авторизация...");
                            lastOperationResult = sd.Authorize(true, ki.Pin24);
                        }
                        if (lastOperationResult)
                        {
                            ConsoleWriteLine("прошла");
                            ConsoleWrite("Очистка корневой директории...");
                            lastOperationResult = sd.DeleteRootDir();
                        }
                        if (lastOperationResult) {
                            ConsoleWriteLine("готово");
                            ConsoleWrite("Сброс ключа...");
                            lastOperationResult = sd.Reset();
                        }
                        if (lastOperationResult)
                        {
                            ConsoleWriteLine("готово");
                            data.Remove(ki);
                            SaveData();
                            sd.LedBlink();
                            succesfulWrite++;
                        }
                        else
                        {
                            ConsoleWriteLine(String.Format("Ошибка {1}- {0}", sd.LastResponse, sd.LastResponseCode));
                        }
                        sd.Close();
                        ConsoleWriteLine("Ключ закрыт");
                    }
                    catch (Exception e)
                    {
                        if (sd.Opened) sd.Close();
                        ConsoleWriteLine(String.Format("Ошибка: {0}", e.Message));
                    }
                    //Значение прогрессбара
                    ProgressBarDialog.Value = processedKeysCount;
                }
                if (succesfulWrite > 0)
                {
                    ProgressBarDialog.Remove();
                    ProgressBarDialog.Hide();
                    MessageDialog.ShowInfo(String.Format("Очищено {0} ключей из {1} обнаруженных.\nВытащите ключи, у которых мигает светодиод.", succesfulWrite, processedKeysCount));
                }
            }
            catch (Exception e)
            {
                ConsoleWriteLine(String.Format("Ошибка: {0}", e.Message));
                ProgressBarDialog.Remove();
                ProgressBarDialog.Hide();
                MessageDialog.ShowError("При сбросе ключей возникла ошибка.");
            }
            finally
            {
                ProgressBarDialog.Remove();
                ProgressBarDialog.Hide();
            }
        }
        /// <summary>
        /// Перейти к просмотру информации
        /// </summary>
        private void btnViewKeysInfo_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Visibility = Visibility.Collapsed;
            gbKeysInfo.Visibility = Visibility.Visible;
            dgKeysInfo.ItemsSource = data;

        }
        /// <summary>
        /// Вернуться в главное окно
        /// </summary>
        private void btnToMain_Click(object sender, RoutedEventArgs e)
        {
            gridMain.Visibility = Visibility.Visible;
            gbKeysInfo.Visibility = Visibility.Collapsed;
        }

        private void btnDefineKey_Click(object sender, RoutedEventArgs e)
        {
            SenseLockDevice sd = null;
            try
            {
                //Перечисляем ключи
                IList<SenseLockDevice> devices = SenseLockDevice.GetConnectedDevices();
                KeyInfo k = null;
                
                //Проверяем кол-во ключей
                if(devices.Count == 0)
                {
                    MessageDialog.ShowWarning("Ключи не обнаружены.");
                    return;
                }
                if(devices.Count > 1)
                {
                    MessageDialog.ShowWarning("Обнаружено больше одного ключа. Оставьте один ключ для определённости.");
                    return;
                }

                sd = devices[0];
                bool lastOperationResult = sd.Open(true);
                if (lastOperationResult)
                {
                    //Считываем серийный номер
                    sd.ReadDetails();
                    string deviceSerialNumber = sd.SerialNumber;

                    //Получаем запись этого ключа из базы данных
                    k = data.FirstOrDefault((KeyInfo o) => o.SerialNumber == deviceSerialNumber);

                    // Выделяем нужную запись
                    dgKeysInfo.SelectedItem = k;
                }
                sd.Close();

                //Если ничего не нашли - предупреждаем
                if (k == null)
                {
                    MessageDialog.ShowWarning("Ключ не обнаружен в базе данных.");
                }

            }
            catch (Exception)
            {
                if (sd != null && sd.Opened) sd.Close();
            }
        }

        #endregion

    }
}
