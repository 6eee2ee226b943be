namespace PSSDB
{
  /// <summary>
  /// Разрешение оператора на совершение операции с нарушением ограничений
  /// </summary>
  public class PSDBViolationResolves : PSDBEnumNames<PSDBViolationResolve>
  {
    /// <summary>
    /// конструктор
    /// </summary>
    public PSDBViolationResolves()
      : base(2)
    {
      // Both resolve values are named, matching the capacity of 2 given to the base.
      this[PSDBViolationResolve.NonResolved] = "Не разрешено";
      this[PSDBViolationResolve.Resolved] = "Разрешено";
    }
  }
}
