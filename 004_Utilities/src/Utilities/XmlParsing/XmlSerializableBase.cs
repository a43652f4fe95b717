namespace Utilities.XmlParsing
{
    /// <summary>
    /// Base of a class that is kept as XML, with one shared instance in Data; Data is created
    /// empty on first use until the program sets a loaded one.
    /// </summary>
    public abstract class XmlSerializableBase<T> where T : XmlSerializableBase<T>, new()
    {
        private static T _data;
        public static T Data
        {
            get { return _data ?? (_data = new T()); }
            set { _data = value; }
        }
    }
}
