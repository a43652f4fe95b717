using System;

namespace CommonLib
{
  /// <summary>
  /// An error that was caught and not handled further. Callers construct it and drop it, so
  /// constructing it is the report: the caught exception goes to the application log.
  /// </summary>
  public class UnknownException : Exception
  {
    public UnknownException(Exception inner)
      : base(inner?.Message, inner)
    {
      ApplicationLogger.Log(inner ?? this);
    }
  }
}
