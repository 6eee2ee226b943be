namespace PSClientIntrf
{
    /// <summary>
    /// Editor of one parameter: Init binds it, ValueToControl shows the parameter's value and
    /// ControlToValue writes the edited value back.
    /// </summary>
    public interface IPSParameterControl
    {
        IPSParameter Parameter { get; }
        void Init(IPSParameter parameter);
        void Clear();
        void ValueToControl();
        void ControlToValue();
    }
}
