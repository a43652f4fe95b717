namespace Cfx96DriverLoader
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MessagesRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MessagesRes() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Cfx96DriverLoader.MessagesRes", typeof(MessagesRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной {0} в состояние (Recalibrating).
        /// </summary>
        internal static string BlockRecalibrating {
            get {
                return ResourceManager.GetString("BlockRecalibrating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной {0} в состояние (RunningProtocol).
        /// </summary>
        internal static string BlockRunningProtocol {
            get {
                return ResourceManager.GetString("BlockRunningProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной {0} в состояние (Synchronizing).
        /// </summary>
        internal static string BlockSynchronizing {
            get {
                return ResourceManager.GetString("BlockSynchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной Instrument not found & connected.
        /// </summary>
        internal static string InstrumentNotFound {
            get {
                return ResourceManager.GetString("InstrumentNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной Lid is open.
        /// </summary>
        internal static string LidOpen {
            get {
                return ResourceManager.GetString("LidOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной Instrument is not valid.
        /// </summary>
        internal static string NotAValidInstrumentOrBlock {
            get {
                return ResourceManager.GetString("NotAValidInstrumentOrBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной Plate Read.
        /// </summary>
        internal static string PlateReadText {
            get {
                return ResourceManager.GetString("PlateReadText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, аналогичной Unknown error, see log file!.
        /// </summary>
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
    }
}
