using System;
using System.Linq;
using System.Reflection;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace PSSDB.Tests
{
    public class ModelTests
    {
        static readonly EntityDatabaseDef f_def = new EntityDatabaseDef(typeof(SELRABEXDatabase));

        [Fact]
        public void EveryDeclaredTableFieldIndexAndReferenceIsBuilt()
        {
            var entries = typeof(SELRABEXDatabase).GetProperties().Where(i => i.GetCustomAttribute<DMTableEntryAttribute>() != null).ToArray();
            Assert.Equal(69, entries.Length);
            Assert.Equal(entries.Length, f_def.TableDefs.Count);

            foreach (var entry in entries)
            {
                Type record = entry.PropertyType.GetGenericArguments()[0];
                var td = f_def.TableDefs.OrderedList.OfType<EntityTableDef>().Single(i => i.RecordType == record);
                Assert.Equal(record.GetCustomAttribute<DMRecordAttribute>().Name, td.Name);

                foreach (var pi in record.GetProperties())
                {
                    var attr = pi.GetCustomAttribute<DMDataFieldAttribute>();
                    if (attr == null)
                        continue;
                    var fd = td.FieldDefs[attr.Name ?? pi.Name];
                    var mr = attr as DMMasterReferenceAttribute;
                    if (mr != null)
                        Assert.Same(f_def.TableDefs[mr.Table], fd.MasterTableDef);
                }

                Assert.Equal(record.GetCustomAttributes<DMIndexAttribute>(true).Count(), td.IndexDefs.Count);
            }
        }

        [Fact]
        public void DBInfoWithNoAllowedCodes_LoadsBack()
        {
            var info = new PSDBInfo();
            info.Add(new PSTableInfo("cash") { AllowedCodes = new System.Collections.Generic.SortedSet<int>() });
            var text = new System.IO.StringWriter();
            info.Save(text);

            var loaded = PSDBInfo.Load(new System.IO.StringReader(text.ToString()));

            Assert.Empty(loaded["cash"].AllowedCodes);
        }

        [Fact]
        public void DBInfoListingSomeFieldsOfATable_HidesTheOthersButNotItsKeyAndName()
        {
            var def = new EntityDatabaseDef(typeof(SELRABEXDatabase));
            var info = new PSDBInfo();
            info.Add(new PSTableInfo("oper", new PSFieldInfo("msgformat") { IsUsed = true }));

            info.Apply(def);

            var fields = def.TableDefs["oper"].FieldDefs;
            Assert.Equal(false, fields["is_hidden"].IsUsed);
            Assert.NotEqual(false, fields["code"].IsUsed);
            Assert.NotEqual(false, fields["name"].IsUsed);
        }

        [Fact]
        public void JoinMap_ARootAddedAgain_KeepsOneTreeAndOneWay()
        {
            var map = new JoinedTableMap(f_def);
            int roots = map.RootCount;
            var type = new TableDefIdent(f_def.TableDefs["document_type"]);

            map.Add(type);

            Assert.Equal(roots, map.RootCount);
            Assert.Single(map.FindWays(type, type));
        }

        [Fact]
        public void KeysAndNullRulesFollowTheDeclarations()
        {
            // Every GUID record is keyed by "id", every int record by "code".
            Assert.Equal("id", f_def.TableDefs["transaction"].PrimaryKey.Name);
            Assert.Equal("code", f_def.TableDefs["oper"].PrimaryKey.Name);
            // service_priority marks its name, the key stays the inherited code.
            var priority = f_def.TableDefs["service_priority"];
            Assert.Equal("code", priority.PrimaryKey.Name);
            Assert.Equal("name", priority.NameField.Name);

            // Required = true (Types.cs) and plain value types are NOT NULL; AllowNull = true stays nullable.
            Assert.False(f_def.TableDefs["role"].FieldDefs["name"].AllowNulls);
            Assert.False(f_def.TableDefs["cash"].FieldDefs["code"].AllowNulls);
            Assert.True(f_def.TableDefs["cash"].FieldDefs["ip"].AllowNulls);
            Assert.False(f_def.TableDefs["transaction"].FieldDefs["oper"].AllowNulls);
            Assert.Equal(255, f_def.TableDefs["cash"].FieldDefs["name"].Length);
        }
    }
}
