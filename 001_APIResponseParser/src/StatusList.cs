/*
 * Plain value types that ResponseParser fills and returns. APIResponse carries Data, whose type
 * depends on Action, and APIStatusElement can nest through Elements.
 */
using System;
using System.Collections.Generic;

namespace APIResponseParser
{
    public struct APIResponse //обработанные данные ответа
    {
        public string IP;
        public APIActions Action;
        /// <summary>
        /// Boxed when it holds a bool or an APIObjInfo struct; cast back by the type Action
        /// implies.
        /// </summary>
        public object Data;
        public string Error;
    }

    public struct APIBolidConfigStatus
    {
        public string Name;
        public string Source;
        public List<APIStatusElement> Elements;
    }

    public struct APIStatusElement
    {
        public string ID;
        public string Name;
        public int Status;
        public int StateCode;
        public string Error;
        /// <summary>
        /// Null for elements that had no children in the reply.
        /// </summary>
        public List<APIStatusElement> Elements;
    }
}
