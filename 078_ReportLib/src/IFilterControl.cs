namespace ReportLib
{
    /// <summary>
    /// The kind of value a report parameter control edits.
    /// </summary>
    public enum TypesFilters
    {
        data,
        integer,
        interval
    }

    /// <summary>
    /// A control that edits the value of one report server parameter.
    /// </summary>
    public interface IFilterControl
    {
        TypesFilters FType { get; }

        string Param_Name { get; }

        /// <summary>
        /// The parameter's value as the report server takes it; null when the control's input is not valid.
        /// </summary>
        void GetValueParameter(out object obj);
    }
}
