using System;
using PSClient2;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace PSFilterControls.Tests
{
    public class ReferenceItemsTests
    {
        static readonly EntityDatabaseDef f_def = new EntityDatabaseDef(typeof(SELRABEXDatabase));

        /// <summary>
        /// Shaped like the code/name pairs the client's filters offer.
        /// </summary>
        public sealed class CodeName
        {
            public object code { get; private set; }
            public string name { get; private set; }

            public CodeName(object code, string name)
            {
                this.code = code;
                this.name = name;
            }
        }

        [Fact]
        public void TypedCodeIsReadAsTheCodeFieldsType()
        {
            // camera has a code field; cash has none and is found by its GUID key.
            var camera_code = ReferenceItems.GetCodeField(f_def.TableDefs["camera"]);
            Assert.Equal("code", camera_code.Name);
            Assert.Equal(7, ReferenceItems.ParseFieldValue(camera_code, " 7 "));
            Assert.Null(ReferenceItems.ParseFieldValue(camera_code, "семь"));
            Assert.Null(ReferenceItems.ParseFieldValue(camera_code, "99999999999"));
            Assert.Null(ReferenceItems.CreateFieldFilter(camera_code, ""));

            var cash_key = ReferenceItems.GetCodeField(f_def.TableDefs["cash"]);
            Assert.Equal("id", cash_key.Name);
            var id = Guid.NewGuid();
            Assert.Equal(id, ReferenceItems.ParseFieldValue(cash_key, id.ToString()));
            Assert.Null(ReferenceItems.ParseFieldValue(cash_key, "7"));
        }

        [Fact]
        public void ItemsAreFoundAndShownByCodeAndName()
        {
            var items = new[] { new CodeName(5, "Пять"), new CodeName(7, "Семь") };
            Assert.Same(items[1], ReferenceItems.FindItem(items, 7));
            // A key read back as another type still finds its item.
            Assert.Same(items[1], ReferenceItems.FindItem(items, 7L));
            Assert.Null(ReferenceItems.FindItem(items, 9));
            Assert.Equal("7 Семь", ReferenceItems.GetText(items[1], true));
            Assert.Equal("Семь", ReferenceItems.GetText(items[1], false));
        }
    }
}
