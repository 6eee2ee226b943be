/*
 * Chooses editor controls for parameters: a parameter selected from an entity table and bound to a
 * field gets a ReferenceLookup, and every other parameter uses the base factory's choice.
 */
using System.Windows.Controls;

using TORDENO.DataModel;

using PSClientIntrf;
using PSSDB;


namespace PSClient2
{
    class PSClientParameterControlFactory : LANVETRO.PSParameterControlFactory
    {
        #region Public Methods

        public override Control CreateControl(IPSParameter parameter)
        {
            if (parameter.SelectionSource is BaseEntityTable
&& parameter.Field != null)
            {
                return new ReferenceLookup();
            }
            return base.CreateControl(parameter);
        }

        #endregion
    }
}
