/*
 * Declares an abstract base for basket analyzers that adds no members and hands every constructor
 * argument unchanged to PSSCNDocDistributor.
 */
using System.IO.Ports;

namespace PSServerBase
{
    public abstract class PSSCNBasketAnalyzer : PSSCNDocDistributor
    {
        protected PSSCNBasketAnalyzer(string internal_name, int code, string name, int category_code, string category,
            string description = null)
            : base(internal_name, code, name, category_code, category, description) { }
    }
}
