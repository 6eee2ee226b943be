/*
 * Feeds XML replies to ResponseParser.Parse and checks two things: the typed Data it stores, which
 * depends on the result element's query attribute, and the Error text it sets when it returns
 * false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using APIResponseParser;
using Xunit;

namespace APIResponseParser.Tests
{
    public class ResponseParserTests
    {
        /// <summary>
        /// Asserts the parser's return value against ok before handing back the response, so every
        /// call also checks success or failure. The response goes in by ref, so the test reads
        /// whatever the parser left there.
        /// </summary>
        private static APIResponse Parse(string xml, bool ok = true)
        {
            var response = new APIResponse();
            Assert.Equal(ok, new ResponseParser().Parse(xml, ref response));
            return response;
        }

        [Fact]
        public void Parse_EachReplyKind()
        {
            var obj = (APIObjInfo)Parse("<result query=\"objinfo\"><id>17</id><region>North</region><name>Shop 5</name></result>").Data;
            Assert.Equal("17", obj.ID);
            Assert.Equal("Shop 5", obj.Name);
            Assert.Null(obj.Address);

            Assert.False((bool)Parse("<result query=\"alarmflag\"><flag>false</flag></result>").Data);

            var devices = (List<APIStatusElement>)Parse(
                "<result query=\"videostatus\"><devices><device name=\"DVR [1]\" type=\"2\" status=\"1\" state=\"0\">" +
                "<el id=\"3\" type=\"1\" name=\"[3] Cam\" status=\"2\" state=\"4\" /></device></devices></result>").Data;
            Assert.Equal("DVR [1]", devices[0].Name);
            Assert.Equal(1, devices[0].Status);
            Assert.Equal(4, devices[0].Elements[0].StateCode);

            var configs = (List<APIBolidConfigStatus>)Parse(
                "<result query=\"bolidstatus\"><configurations><config name=\"Main\" source=\"COM1\">" +
                "<device id=\"1\" name=\"S2000\" status=\"0\" state=\"1\" error=\"no link\" /></config></configurations></result>").Data;
            Assert.Equal("COM1", configs[0].Source);
            Assert.Equal("no link", configs[0].Elements[0].Error);
            Assert.Null(configs[0].Elements[0].Elements);

            // An info reply comes back as the raw child elements of result, in document order.
            var info = (XElement[])Parse("<result query=\"info\"><version>5.3</version><uptime>10</uptime></result>").Data;
            Assert.Equal(new[] { "version", "uptime" }, System.Array.ConvertAll(info, i => i.Name.LocalName));

            Assert.Contains("<pong />", (string)Parse("<result query=\"ping\"><pong /></result>").Data);
        }

        [Fact]
        public void Parse_ErrorReplies_GiveFalseAndText()
        {
            // An error attribute gives the element's own text as the error. A cashstatus reply
            // with an empty devices element, a reply with no content and a root other than result
            // each give a fixed message.
            Assert.Equal("Мониторинг не активирован", Parse("<result query=\"cashstatus\" error=\"true\">Мониторинг не активирован</result>", false).Error);
            Assert.Equal("Элементы не найдены", Parse("<result query=\"cashstatus\"><devices /></result>", false).Error);
            Assert.Equal("Неверный ответ сервера", Parse("<result query=\"reboot\" />", false).Error);
            Assert.StartsWith("Получены неверные данные", Parse("<reply query=\"ping\" />", false).Error);
        }
    }
}
