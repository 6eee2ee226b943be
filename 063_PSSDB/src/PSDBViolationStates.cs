namespace PSSDB
{
  /// <summary>
  /// Состояние обработки сообщения об операции с нарушением ограничений
  /// </summary>
  public class PSDBViolationStates : PSDBEnumNames<PSDBViolationState>
  {
    /// <summary>
    /// конструктор
    /// </summary>
    public PSDBViolationStates()
      : base(3)
    {
      // All three states get a name, matching the capacity of 3 passed to the base constructor.
      this[PSDBViolationState.NonExamined] = "Не обработано";
      this[PSDBViolationState.Deflected] = "Отклонено";
      this[PSDBViolationState.Approved] = "Подтверждено";
    }
  }


}
