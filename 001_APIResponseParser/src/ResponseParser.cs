/*
 * Turns an XML reply from the API server into typed data inside an APIResponse. Parse loads the
 * text with DTD processing ignored and no resolver, then checks that the root is a result element
 * carrying a query attribute. It maps that attribute to APIActions and hands the root to the
 * private parser for that action. The private parsers share CreateAPIStatusElement and
 * GetAttrValue. They throw on server-reported errors, and Parse catches every exception and turns
 * it into response.Error with a false return, so callers only ever see the boolean and the two
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace APIResponseParser
{
    /// <summary>
    /// Values double as the numbers Enum.TryParse accepts, so a query of "8" selects objinfo just
    /// as "objinfo" does.
    /// </summary>
    public enum APIActions : int //коды операций
    {
        unknown = 0,
        ping = 1,
        info = 2,
        dbsize = 3,
        cashes = 4,
        videostatus = 5,
        bolidstatus = 6,
        cashstatus = 7,
        objinfo = 8,
        alarmflag = 9,
        set_ticket_state = 10
    }

    public sealed class ResponseParser
    {
        #region Открытые

        public ResponseParser() { }

        //парсинг ответа в структуру
        public bool Parse(string source, ref APIResponse response)
        {
            try
            {
                XDocument doc;
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null,
                    IgnoreWhitespace = true
                };
                using (XmlReader reader = XmlReader.Create(new StringReader(source), settings))
                {
                    // Any malformed XML throws here and ends up as the exception message in
                    // response.Error.
                    doc = XDocument.Load(reader);
                }
                XElement root = doc.Root;
                //проверки
                if (root.Name != "result" || root.Attribute("query") == null)
                {
                    response.Error = string.Format("Получены неверные данные:{0}{1}", Environment.NewLine, source);
                    return false;
                }

                //если получен корректный ответ
                APIActions action;
                var attr = root.Attribute("query");
                // Enum.TryParse also accepts numeric strings that match no name, such as "42";
                // those succeed and fall to the default branch below.
                if (attr==null || !Enum.TryParse(attr.Value, out action))
                {
                    response.Error = "Неверный ответ сервера";
                    return false;
                }

                // The runtime type of Data depends on the action: APIObjInfo, bool, List of
                // APIStatusElement, List of APIBolidConfigStatus, XElement array, or for every
                // other action the whole document as a string.
                object data = null;
                switch (action)
                {
                    case APIActions.objinfo:
                        data = ParseObjInfo(root);
                        break;
                    case APIActions.alarmflag:
                        data = ParseAlarmFlag(root);
                        break;
                    case APIActions.videostatus:
                    case APIActions.cashstatus:
                        data = ParseStatus(root);
                        break;
                    case APIActions.bolidstatus:
                        data = ParseBolidConfigStatus(root);
                        break;
                    case APIActions.info:
                        data = ParseInfo(root);
                        break;
                    default:
                        data = doc.ToString();
                        break;
                }

                response.Data = data;
                return true;
            }
            catch (Exception exc)
            {
                // Helper exceptions carry the server's text or a fixed message, and that message
                // becomes the caller-visible error.
                response.Error = exc.Message == null ? "Ошибка обработки ответа сервера API" : exc.Message;
                return false;
            }
        }

        #endregion

        #region Закрытые

        /// <summary>
        /// Парсинг ответа на запрос статистики
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        private XElement[] ParseInfo(XElement root)
        {
            var attrErr = root.Attribute("error");
            if (attrErr != null && bool.Parse(attrErr.Value))
            {
                // root.Value is the concatenated text of the whole root, so the server's error
                // description becomes the exception message.
                throw new Exception(root.Value);
            }
            return root.Elements().ToArray<XElement>();
        }

        /// <summary>
        /// Returns the flag element's boolean, but a missing or unparsable flag also yields true,
        /// so uncertainty is reported as a raised flag.
        /// </summary>
        private bool ParseAlarmFlag(XElement root)
        {
            var el = root.Element("flag");
            bool flag;
            if (el == null || !bool.TryParse(el.Value, out flag))
            {
                return true;
            }
            return flag;
        }

        /// <summary>
        /// Парсинг ответа на запрос объекта
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        private APIObjInfo ParseObjInfo(XElement root)
        {
            APIObjInfo objInfo = new APIObjInfo();
            if (!root.HasElements)
            {
                return objInfo;
            }

            foreach (var el in root.Elements())
            {
                switch (el.Name.ToString())
                {
                    case "id":
                        objInfo.ID = el.Value;
                        break;
                    case "region":
                        objInfo.Region = el.Value;
                        break;
                    case "division":
                        objInfo.Division = el.Value;
                        break;
                    case "name":
                        objInfo.Name = el.Value;
                        break;
                    case "address":
                        objInfo.Address = el.Value;
                        break;
                }
            }
            return objInfo;
        }

        /// <summary>
        /// Парсинг ответа на запрос статуса
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        private List<APIStatusElement> ParseStatus(XElement root)
        {
            List<APIStatusElement> devices = new List<APIStatusElement>();

            var attrErr = root.Attribute("error");
            if (attrErr != null && bool.Parse(attrErr.Value))
            {
                throw new Exception(root.Value);
            }

            var devs = root.Element("devices");
            if (devs == null || !devs.HasElements)
            {
                // An empty or absent devices element is an error, not an empty list.
                throw new Exception("Элементы не найдены");
            }

            foreach (XElement el in devs.Elements())
            {
                //проверки             
                if (el.Name != "device") { continue; }

                //если найдено "устройство"
                APIStatusElement elStatus = CreateAPIStatusElement(el);
                // A device without children keeps Elements null, while one with only non-el
                // children gets an empty list.
                if (el.HasElements)
                {
                    var elements = new List<APIStatusElement>();
                    foreach (var subEl in el.Elements())
                    {
                        //проверки             
                        if (subEl.Name != "el") { continue; }
                        APIStatusElement subStatus = CreateAPIStatusElement(subEl);
                        elements.Add(subStatus);
                    }
                    // APIStatusElement is a struct, so Elements must be set before the Add below;
                    // changing elStatus after adding it would not touch the stored copy.
                    elStatus.Elements = elements;
                }

                devices.Add(elStatus);
            }

            return devices;
        }

        /// <summary>
        /// Same structure as ParseStatus, with one more level: configurations holds config elements
        /// that carry name and source attributes and contain device elements.
        /// </summary>
        private List<APIBolidConfigStatus> ParseBolidConfigStatus(XElement root)
        {
            var attrErr = root.Attribute("error");
            if (attrErr != null && bool.Parse(attrErr.Value))
            {
                throw new Exception(root.Value);
            }

            var devs = root.Element("configurations");
            if (devs == null || !devs.HasElements)
            {
                throw new Exception("Элементы не найдены");
            }

            List<APIBolidConfigStatus> configs = new List<APIBolidConfigStatus>();
            foreach (XElement cfg in devs.Elements())
            {
                //проверки
                if (cfg.Name != "config") { continue; }
                APIBolidConfigStatus apiCfg = new APIBolidConfigStatus()
                {
                    Name = GetAttrValue(cfg, "name"),
                    Source = GetAttrValue(cfg, "source")
                };

                // Unlike ParseStatus, each config always gets a list, which is empty when it has
                // no device children.
                var devices = new List<APIStatusElement>();
                foreach (var el in cfg.Elements())
                {
                    //проверки             
                    if (el.Name != "device") { continue; }
                    
                    APIStatusElement apiStatus = CreateAPIStatusElement(el);
                    if (el.HasElements)
                    {
                        var elements = new List<APIStatusElement>();
                        foreach (var subEl in el.Elements())
                        {
                            //проверки             
                            if (subEl.Name != "el") { continue; }
                            APIStatusElement subStatus = CreateAPIStatusElement(subEl);
                            elements.Add(subStatus);
                        }
                        apiStatus.Elements = elements;
                    }
                    devices.Add(apiStatus);
                }
                // Assigned before configs.Add for the same value-copy reason as in ParseStatus.
                apiCfg.Elements = devices;
                configs.Add(apiCfg);
            }

            return configs;
        }

        /// <summary>
        /// Создание структуры с данными статуса элемента
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private APIStatusElement CreateAPIStatusElement(XElement element)
        {
            int val;
            APIStatusElement status = new APIStatusElement();
            status.ID = GetAttrValue(element, "id");
            status.Name = GetAttrValue(element, "name");            
            if (int.TryParse(GetAttrValue(element, "state"), out val))
            {
                status.StateCode = val;
            }
            if (int.TryParse(GetAttrValue(element, "status"), out val))
            {
                status.Status = val;
            }
            status.Error = GetAttrValue(element, "error");
            return status;
        }

        /// <summary>
        /// Returns an empty string for a null element, an empty name or an absent attribute, so
        /// callers need no null checks.
        /// </summary>
        private string GetAttrValue(XElement el, string attr_name)
        {
            if (el == null || string.IsNullOrEmpty(attr_name)) { return "";}
            var attr = el.Attribute(attr_name);
            if (attr == null) { return ""; }
            return attr.Value;
        }
        #endregion
    }
}
