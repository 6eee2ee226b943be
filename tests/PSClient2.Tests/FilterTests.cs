using System;
using System.Linq;
using PSBase;
using PSClientBase;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// The search form's filters as FilterControl.GenerateQuery joins them: each filter's condition, ANDed, then
    /// the table's own sort, selected from the documents (compared here as sets).
    /// </summary>
    [Collection("PostgreSQL")]
    public class FilterTests
    {
        readonly ClientDatabase f_db;

        public FilterTests(ClientDatabase db)
        {
            f_db = db;
            PSStatic.SetDefaultDataProvider(db.Provider);
            PSClientStatic.NeedReloadDatabase = true;
        }

        static Guid[] Search(params IDataFilter[] filters)
        {
            var documents = PSClientStatic.Database.Documents;
            var args = filters.Where(i => i != null).Cast<object>().Concat(documents.Defination.GetAutoSorters()).ToArray();
            return ((System.Collections.IEnumerable)documents.TypedSelect(args)).Cast<PSDBDocument>().Select(i => i.ID).OrderBy(i => i).ToArray();
        }

        static IDataFilter Condition(Type filter, object v1, object v2, bool negate = false)
        {
            return Filters.GetFilter(filter).InternalCreateFilter(v1, v2, negate);
        }

        [Fact]
        public void ContainsOperFindsTheReceiptsWithTheOperAndItsNegationThoseWithout()
        {
            int deletion = (int)OperType.УдалениеТовараИзДокумента;
            Assert.Equal(new[] { f_db.WithDeletion.ID }, Search(Condition(typeof(ContainsOperFilter), deletion, null)));
            // Negated, the whole test is negated: the receipt that also has other opers is not found.
            Assert.Equal(new[] { f_db.Plain.ID }, Search(Condition(typeof(ContainsOperFilter), deletion, null, true)));
        }

        [Fact]
        public void RangeBoundsAreInclusiveAndAMissingBoundIsOpen()
        {
            var day = ClientDatabase.Day;
            Assert.Equal(new[] { f_db.Plain.ID, f_db.WithDeletion.ID }.OrderBy(i => i), Search(Condition(typeof(DateFilter), day.AddHours(10), null)));
            Assert.Equal(new[] { f_db.WithDeletion.ID }, Search(Condition(typeof(DateFilter), null, day.AddHours(10))));
            Assert.Equal(new[] { f_db.Plain.ID }, Search(Condition(typeof(DocumentTotalFilter), 50m, 50m), Condition(typeof(DateFilter), day, day.AddDays(1))));
            // No bound: no condition at all.
            Assert.Null(Condition(typeof(DocumentTotalFilter), null, null));
        }
    }
}
