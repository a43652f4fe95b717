namespace Wintellect.PowerCollections
{
    /// <summary>
    /// Represents a method taking two arguments and returning a bool over the two arguments
    /// </summary>
    public delegate bool BinaryPredicate<T>(T item1, T item2);
}
