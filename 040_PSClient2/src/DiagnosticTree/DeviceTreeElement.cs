/*
 * Display model for one device node in a diagnostic tree. Each node carries its state, status code
 * and error text, and its read-only properties turn these into icon paths, a multi-line status
 * text and a child-count suffix for binding. Children are held in an observable collection, so a
 * bound view sees additions and removals.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using PSSDB;

namespace PSClient2.DiagnosticTree
{
    public class DeviceTreeElement
    {
        public string Name { get; set; }
        public StateType StateType { get; set; }
        public int StatusCode { get; set; }
        public string StatusName { get; set; }
        public string Error { get; set; }

        public string IconState {
            get
            {
                string icon = "";
                // Only Crash and Repair get an icon; Normal and any other state yield an empty
                // path.
                if (StateType == StateType.Crash)
                    icon = @"Icons/error.ico";
                else if (StateType == StateType.Repair)
                    icon = @"Icons/repair.png";
                return icon;
            }
        }

        public string IconChildAlarm
        {
            get
            {
                string icon = "";
                if(Elements.Count > 0)
                {
                    // Looks only at direct children, not deeper descendants; a node with no
                    // children always yields an empty path.
                    if(Elements.Any(x => x.StateType != StateType.Normal))
                    {
                        icon = @"Icons/alarm.ico";
                    }
                }
                return icon;
            }
        }

        public string StrStatus
        {
            get
            {
                // A StateType other than the three handled here leaves the status word empty,
                // while the code line still prints.
                string str_type = "";
                if (StateType == StateType.Normal)
                    str_type = "Работает";
                else if (StateType == StateType.Crash)
                    str_type = "Не работает";
                else if (StateType == StateType.Repair)
                    str_type = "Создана заявка на ремонт";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Format("Статус: {0}", str_type));
                sb.Append(String.Format("Код состояния: {0} {1}", StatusCode, StatusName));
                // The error line is added only when Error has text, so the result has two or three
                // lines.
                if (!String.IsNullOrEmpty(Error))
                {
                    sb.AppendLine();
                    sb.Append(String.Format("Ошибка: {0}", Error));
                }
                return sb.ToString();
            }
        }

        public string StrCount
        {
            get
            {
                string str = "";
                // Example: three children give "  (3)" with two leading spaces; no children give
                // an empty string.
                if (Count > 0)
                    str = String.Format("  ({0})", Count);
                return str;
            }
        }

        public int Count { get { return Elements.Count; } }
        
        public ObservableCollection<DeviceTreeElement> Elements { get; set; } = new ObservableCollection<DeviceTreeElement>();
    }
}
