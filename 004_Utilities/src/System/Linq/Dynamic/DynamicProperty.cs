namespace System.Linq.Dynamic
{
using System;

public class DynamicProperty
{
    // Внутренние поля
    string name;
    Type type;

    /// <summary>
    /// Инициализация DynamicProperty через вынужденное указание его имени и типа.
    /// </summary>
    /// <param name="name">Имя свойства.</param>
    /// <param name="type">Тип свойства.</param>
    public DynamicProperty(string name, Type type)
    {
        // Both arguments are required. The name and type are fixed at construction, and no setters
        // exist.
        if (name == null) throw new ArgumentNullException("name");
        if (type == null) throw new ArgumentNullException("type");
        this.name = name;
        this.type = type;
    }

    /// <summary>
    /// Возвращает имя свойства.
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Возвращает тип свойства.
    /// </summary>
    public Type Type
    {
        get { return type; }
    }
}
}
