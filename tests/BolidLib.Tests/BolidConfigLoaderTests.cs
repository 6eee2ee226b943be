/*
 * Tests BolidConfigLoader against temporary files. A panel configuration and a converter .cnu file
 * must agree on element paths and Modbus ids. Files of the wrong kind give null and an error text.
 * A configuration that ends inside a section still loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BolidLib;
using Xunit;

namespace BolidLib.Tests
{
    public class BolidConfigLoaderTests
    {
        [Fact]
        public void Config_And_Cnu_GiveElementsWithModbusIds()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // Panel configuration: devices with their loops, device model names, zone names.
                var conf = Path.Combine(dir, "panel.txt");
                File.WriteAllLines(conf, new[] {
                    "[Приборы]", "Колонки",
                    "Адрес: 1  Тип_прибора: 36",
                    "Шлейф: 2  Раздел: 5",
                    "Шлейф: 3",
                    "Адрес: 4  Тип_прибора: 9",
                    "",
                    "[Типы_приборов]", "Колонки",
                    "Тип_прибора: 36  Название: \"С2000-КДЛ\"",
                    "",
                    "[Разделы]", "Колонки",
                    "Раздел: 5  Описание: \"Склад\"",
                    "" }, Encoding.Default);
                // Converter configuration: Line17.. hold 5-value records, 255 marks an unused slot.
                var values = Enumerable.Repeat(255, 160).ToArray();
                // Only the first two 5-value records are filled, with 1 0 0 0 0 and 1 2 0 0 0. The
                // test expects id 1 for path 1.0, id 2 for path 2.1 and no other entries, so the
                // 255 slots add none.
                new[] { 1, 0, 0, 0, 0, 1, 2, 0, 0, 0 }.CopyTo(values, 0);
                var cnu = Path.Combine(dir, "pp.cnu");
                // The 160 values are written as five lines of 32 each, Line17 to Line21.
                File.WriteAllLines(cnu, new[] { "Line16=0" }
                    .Concat(Enumerable.Range(0, 5).Select(i => "Line" + (17 + i) + "=" + string.Join(" ", values.Skip(i * 32).Take(32))))
                    .Concat(new[] { "Line97=1 2" }));

                var loader = new BolidConfigLoader();
                string error;
                var ids = loader.GetModbusDeviceID(cnu, out error);
                Assert.Equal("", error);
                var elements = loader.GetBolidElements(conf, out error);
                Assert.Equal("", error);

                // Device 1 is named by its model. Loop 2 of device 1 becomes path 2.1, is named by
                // its zone 5 and is marked main. Device 4 is named by its bare type 9, as no model
                // name is listed for that type. Loop 3, which has no zone, gives no element.
                Assert.Equal(new[] { "1.0", "2.1", "4.0" }, elements.Select(i => i.Path));
                Assert.Equal(new[] { "С2000-КДЛ", "Склад", "9" }, elements.Select(i => i.Name));
                Assert.True(elements[1].IsMain);
                Assert.Equal(BolidElementType.Element, elements[1].ElType);
                Assert.Equal(1, ids["1.0"]);
                Assert.Equal(2, ids["2.1"]);
                Assert.Equal(2, ids.Count);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void WrongFiles_GiveNullAndError()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "Line17=1 2 3\n");
                string error;
                Assert.Null(new BolidConfigLoader().GetModbusDeviceID(file, out error));
                // A .cnu line of three values instead of 32 is refused with a message that names
                // 32. The same file read as a panel configuration fails with the load error.
                Assert.Contains("32", error);
                Assert.Null(new BolidConfigLoader().GetBolidElements(file, out error));
                Assert.StartsWith("Ошибка загрузки конфигурации", error);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ConfigEndingInsideASection_Loads()
        {
            var file = Path.GetTempFileName();
            try
            {
                // No blank line closes the section, yet its last device still loads.
                File.WriteAllLines(file, new[] { "[Приборы]", "Колонки", "Адрес: 1  Тип_прибора: 36" }, Encoding.Default);
                string error;
                var elements = new BolidConfigLoader().GetBolidElements(file, out error);
                Assert.Equal("", error);
                Assert.Equal(new[] { "1.0" }, elements.Select(i => i.Path));
            }
            finally { File.Delete(file); }
        }
    }
}
