/*
 * Defines a named maintenance task that is stored with a unique name, an active flag, a
 * description and a schedule kept as one text field. SetShedule turns a map from month number to
 * day numbers into the compact form "month>day-day;month>day". GetDicSchedule parses that text
 * back into a map. IsReglamentToday checks the active flag, then parses the schedule on every read
 * and tests it against the current local date. The schedule setter is private, so the text can
 * only be changed through SetShedule.
 */
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;

namespace PSSDB
{
    /// <summary>
    /// Регламентные работы
    /// </summary>
    [DMRecord("service_reglament", "Регламентные работы", null)]

    // Index
    [DMIndex("name", true, null)]

    public class PSDBServiceReglament : PSDBIntRecord
    {
        [DMDataField("name", "Наименование", null, 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Name { get; set; }

        [DMDataField("is_active", "Активна", null, 0)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public bool IsActive { get; set; }

        [DMDataField("comment", "Описание", null, 1024, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Standart)]
        public string Comment { get; set; }

        [DMDataField("schedule", "Расписание", null, 1024, true)]
        [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
        public string Schedule { get; private set; }
        /// <summary>
        /// Example: {1: [5, 20], 2: []} becomes "1&gt;5-20". February is dropped because its day
        /// list is empty. A null or empty map sets Schedule to null.
        /// </summary>
        public void SetShedule(Dictionary<int, int[]> dic_month_days)
        {
            if (dic_month_days == null 
                || dic_month_days.Count() == 0)
            {
                Schedule = null;
            }
            else
            {
                List<string> l = new List<string>();
                foreach (var kvp in dic_month_days)
                {
                    int m = kvp.Key;
                    int[] days = kvp.Value;
                    // A month with no days adds no entry at all, so it never appears in the stored
                    // text.
                    if (days.Count() != 0)
                    {
                        string smonth = string.Format("{0}>{1}", m, string.Join("-", days));
                        l.Add(smonth);
                    }
                }

                // If every month had an empty day list, Schedule becomes an empty string rather
                // than null; GetDicSchedule treats both cases as "no schedule".
                Schedule = string.Join(";", l);
            }
        }
        /// <summary>
        /// Example: "1&gt;5-20;3&gt;31" parses to {1: [5, 20], 3: [31]}. A segment whose month part
        /// is not an integer is skipped, and any day token that is not an integer is dropped from
        /// that month's list.
        /// </summary>
        public Dictionary<int, int[]> GetDicSchedule()
        {
            Dictionary<int, int[]> diretval = new Dictionary<int, int[]>();
            if (!string.IsNullOrEmpty(Schedule))
            {
                string[] smonths = Schedule.Split(';');
                foreach (string smonth in smonths)
                {
                    string[] sm = smonth.Split('>');
                    int m;
                    if (int.TryParse(sm[0], out m))
                    {
                        string[] dd = sm[1].Split('-');
                        List<int> days = new List<int>();
                        int d;
                        foreach (string sd in dd)
                        {
                            if (int.TryParse(sd, out d))
                            {
                                days.Add(d);
                            }
                        }
                        diretval.Add(m, days.ToArray());
                    }
                }
            }
            return diretval;
        }

        /// <summary>
        /// True only when the task is active and the current month's entry contains today's day
        /// number. Day 31 also stands for the last day of a shorter month. For example, "4&gt;31"
        /// matches 30 April, and "2&gt;31" matches 28 February in a non-leap year, because then
        /// d.Day equals DaysInMonth.
        /// </summary>
        public bool IsReglamentToday
        {
            get 
            {
                if (!IsActive)
                {
                    return false;
                }
                else
                {
                    System.DateTime d = System.DateTime.Now;
                    Dictionary<int, int[]> dic_month_days = GetDicSchedule();
                    if (dic_month_days.Count() == 0 || !dic_month_days.ContainsKey(d.Month))
                    {
                        return false;
                    }
                    else
                    {
                        int[] days = dic_month_days[d.Month];
                        int days_in_month = System.DateTime.DaysInMonth(d.Year, d.Month);
                        if (days.Contains(d.Day) || (d.Day == days_in_month && days.Contains(31)))
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
        }

        public PSDBServiceReglament(EntityRecord<PSDBServiceReglament> wrapper)
            : base(wrapper)
        {
        }

        /// <summary>
        /// Returns Name as it is, so it returns null if no name has been set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
