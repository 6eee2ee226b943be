/*
 * Runs as a scheduled job that deletes old rows from a fixed set of database tables, shrinks the
 * database and then rebuilds table indexes. Run first drops every existing index on those tables,
 * then deletes by a shared cutoff date, then shrinks, then recreates any index whose definition
 * has no matching index. The delete statements go through RunSql, which quotes bracketed names for
 * the connection's provider and binds the cutoff as a parameter. Configurable properties set the
 * run time, the retention periods and which violation states are kept instead of deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSBase;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;

namespace PSServerBase
{
    /// <summary>
    /// The constructor hands the base a PSAlarmSheduler, and the Time property relies on that by
    /// casting Sheduler back to that type.
    /// </summary>
    public sealed class PSDBCleaner : PSJob
    {
        [PSObjectConfigField(true)]
        public TimeSpan Time
        {
            get { return ((PSAlarmSheduler)Sheduler).Time; }
            set { ((PSAlarmSheduler)Sheduler).Time = value; }
        }

        /// <summary>
        /// The getter never yields null: it returns DateTime.MinValue shifted by Time. The setter
        /// keeps only the time of day, and null sets Time to zero.
        /// </summary>
        public DateTime? NullableDate
        {
            get { return DateTime.MinValue + Time; }
            set { if (value.HasValue) Time = value.Value.TimeOfDay; else Time = TimeSpan.Zero; }
        }

        /// <summary>
        /// Retention periods in days: general tables, action-20 log entries, and the two stat
        /// tables.
        /// </summary>
        int f_days = 30;
        int f_days_param = 365;
        int f_days_stat = 60;

        /// <summary>
        /// Negative values are ignored. Days = 0 is allowed and moves the cutoff to midnight
        /// tomorrow (today minus -1 day), so every row dated before then qualifies.
        /// </summary>
        [PSObjectConfigField(true)]
        public int Days
        {
            get
            {
                return f_days;
            }
            set
            {
                if (f_days != value && value >= 0)
                    f_days = value;
            }
        }

        [PSObjectConfigField(false)]
        public bool SaveApprovedViolations { set; get; }

        [PSObjectConfigField(false)]
        public bool SaveCanceledViolations { set; get; }

        [PSObjectConfigField(false)]
        public bool SaveUnprocessedViolations { set; get; }

        [PSObjectConfigField(false)]
        public bool SaveEditParam { set; get; }

        /// <summary>
        /// Accepted only when it is at least the Days value at the moment of setting, so the order
        /// in which config values are applied matters. Raising Days later does not adjust a
        /// ParamDays already stored.
        /// </summary>
        [PSObjectConfigField(false)]
        public int ParamDays
        {
            get
            {
                return f_days_param;
            }
            set
            {
                if (f_days_param != value && value >= f_days)
                    f_days_param = value;
            }
        }

        /// <summary>
        /// Unlike the other two periods, this setter takes any new value with no range check.
        /// </summary>
        [PSObjectConfigField(false)]
        public int StatDays
        {
            get
            {
                return f_days_stat;
            }
            set
            {
                if (f_days_stat != value)
                    f_days_stat = value;
            }
        }

        public PSDBCleaner()
            : base("PSDBCleaner", new PSAlarmSheduler(), PSServerIntrf.PSJobFlags.None)
        {

        }

        /// <summary>
        /// Rows are deleted only if dated before d, the midnight (Days - 1) days before today. For
        /// example, with Days = 30 the kept rows are those dated on today and the 29 calendar days
        /// before it.
        /// </summary>
        public override void Run()
        {
            var cur_d = DateTime.Now;
            var d = cur_d.Date - TimeSpan.FromDays(f_days - 1);
            var cur_dt = DateTime.Now;

            SELRABEXDatabase db = PSStatic.GetDatabase(false);

            // Starts with every state of the enum; each Save flag then removes its state, so the
            // list holds the states whose violations are deleted.
            var states = new List<PSDBViolationState>(Enum.GetValues(typeof(PSDBViolationState)).OfType<PSDBViolationState>());
            if (SaveApprovedViolations)
                states.Remove(PSDBViolationState.Approved);

            if (SaveCanceledViolations)
                states.Remove(PSDBViolationState.Deflected);

            if (SaveUnprocessedViolations)
                states.Remove(PSDBViolationState.NonExamined);

            string state_in_str, state_nin_str;

            // An IN clause cannot be empty, so when all states are removed a one-item list of -1
            // keeps the SQL valid. Otherwise the states' numeric values are joined, e.g. values 0
            // and 3 give "state in (0,3)".
            if (states.Count > 0)
            {
                var st = string.Join(",", states.Cast<int>());
                state_in_str = "state in (" + st + ")";
                state_nin_str = "state not in (" + st + ")";
            }
            else
            {
                state_in_str = "state in (-1)";
                state_nin_str = "state not in (-1)";
            }

            // Удаляем индексы и устанавливаем новые после завершения работы cleaner.
            Log("Удаление индексов ...");
            try
            {
                // Each loop snapshots the definitions with ToArray and drops only indexes that
                // IndexExists reports, so missing ones are skipped. The deletes below then run
                // without these indexes.
                foreach (var indexDef in db.Transactions.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.Transactions.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.Violations.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.Violations.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.Documents.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.Documents.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.QueueAlarms.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.QueueAlarms.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.QueueStatus.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.QueueStatus.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.ShelfStatus.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.ShelfStatus.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.StaffControl.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.StaffControl.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.Tickets.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.Tickets.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.TicketHistory.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.TicketHistory.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.StatViolation.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.StatViolation.Name, indexDef.Name);
                    }
                }
                foreach (var indexDef in db.StatViolationCashier.Defination.IndexDefs.Values.ToArray())
                {
                    if (db.Provider.IndexExists(indexDef))
                    {
                        db.Provider.DropIndex(db.StatViolationCashier.Name, indexDef.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("DBCleaner: Ошибка удаления индексов:\r\n {0}", ex.Message + ex.StackTrace));
            }

            // Очистка таблиц

            try
            {
                Log("Очистка журнала операций...");
                int log_records_removed = 0;
                // With SaveEditParam, log entries with action key 20 are kept for ParamDays,
                // counted back from the current time including its time of day; all other entries
                // use the midnight cutoff d. For example, with defaults 30 and 365, key-20 entries
                // survive about a year and the rest 30 days.
                if (SaveEditParam)
                {
                    log_records_removed = db.ActivityLog.Delete((i) => i.DB_Action.TypedKey != 20 && i.Date < d);
                    log_records_removed += db.ActivityLog.Delete((i) => i.DB_Action.TypedKey == 20 && i.Date < cur_dt.AddDays(-ParamDays));
                }
                else
                {
                    log_records_removed = db.ActivityLog.Delete((i) => i.Date < d);
                }
                Log("Удалено {0} записей из лога операций.", log_records_removed);

                // Violation statements come first because later ones find old rows through
                // subqueries on the transaction and document tables. Once those rows are deleted,
                // the subqueries would no longer match the violations linked to them.
                RunSql(db.Provider, "delete from [violation] where ([date] < @max_date) and (document_id is NULL) and (transaction_id is NULL) and " + state_in_str,
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "update [violation] set [document_id] = null, [transaction_id] = null where ([date] < @max_date) and (document_id is NULL) and (transaction_id is NULL) and " + state_nin_str,
                    new KeyValuePair<string, object>("@max_date", d));

                // Violations linked to an old transaction are deleted if their state is in the
                // list. Violations in kept states only have their document and transaction links
                // cleared, so they outlive the rows they pointed to.
                RunSql(db.Provider, "delete from [violation] where transaction_id in (select id from [transaction] where [date] < @max_date) and " + state_in_str,
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "update [violation] set [document_id] = null, [transaction_id] = null where transaction_id in (select id from [transaction] where [date] < @max_date) and " + state_nin_str,
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [violation] where document_id in (select id from [document] where [date] < @max_date) and " + state_in_str,
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "update [violation] set [document_id] = null, [transaction_id] = null where document_id in (select id from [document] where [date] < @max_date) and " + state_nin_str,
                    new KeyValuePair<string, object>("@max_date", d));

                // Transactions go before documents for the same reason: the next statement finds
                // them by document date.
                RunSql(db.Provider, "delete from [transaction] where ([date] < @max_date) and (document_id is NULL)",
                    new KeyValuePair<string, object>("@max_date", d));

                // Removes transactions whose parent document is old, even if the transaction
                // itself is newer than the cutoff.
                RunSql(db.Provider, "delete from [transaction] where document_id in (select id from [document] where [date] < @max_date)",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [document] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [queue_status] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [queue_alarm] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [shelf_status] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [staff_control] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                // Ticket history is removed through its ticket's date, so it must run before the
                // ticket rows are deleted.
                RunSql(db.Provider, "delete from [ticket_history] where ticket_id in (select id from [ticket] where [date] < @max_date)",
                    new KeyValuePair<string, object>("@max_date", d));

                RunSql(db.Provider, "delete from [ticket] where [date] < @max_date",
                    new KeyValuePair<string, object>("@max_date", d));

                // Stat tables use their own period from the current time, not the midnight cutoff
                // d. For example, the default of 60 keeps rows from the last 60 days to the hour.
                db.StatViolation.Delete((i) => i.Date < cur_dt.AddDays(-StatDays));

                db.StatViolationCashier.Delete((i) => i.Date < cur_dt.AddDays(-StatDays));

            }
            catch (Exception ex)
            {
                Log(string.Format("DBCleaner: Ошибка очистки таблиц:\r\n {0}", ex.Message + ex.StackTrace));
            }

            Log("Сжатие базы данных запущено...");
            // The shrink and index creation are outside any try block, so an exception here leaves
            // Run without logging completion.
            db.Provider.ShrinkDatabase();
            Log("Сжатие базы данных завершено.");

            //возвращаем назад индексы
            Log("Создание индексов ...");

            // Creates only the indexes whose definition has no matching index. Indexes that failed
            // to drop earlier, or already exist, are left as they are.
            foreach (var indexDef in db.Transactions.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.Violations.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.Documents.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.QueueAlarms.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.QueueStatus.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.ShelfStatus.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.StaffControl.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }

            foreach (var indexDef in db.Tickets.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.TicketHistory.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }

            foreach (var indexDef in db.StatViolation.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }
            foreach (var indexDef in db.StatViolationCashier.Defination.IndexDefs.Values.ToArray())
            {
                if (!db.Provider.IndexExists(indexDef))
                {
                    db.Provider.CreateIndex(indexDef);
                }
            }

            Log("Очистка базы данных завершена");
        }

        /// <summary>
        /// Opens its own connection per statement, which is disposed when the call ends, and
        /// returns the affected row count. Run does not use that count beyond the log line written
        /// here.
        /// </summary>
        private int RunSql(IDataProvider provider, string sql, params KeyValuePair<string, object>[] pars)
        {
            using (var conn = provider.OpenConnection())
            {
                var comm = conn.CreateCommand();

                comm.CommandType = System.Data.CommandType.Text;
                // A timeout of 0 means no time limit in ADO.NET, so long deletes are not cut off.
                comm.CommandTimeout = 0; 

                // Names are written in [brackets]; each is quoted as the connection's own ADO.NET
                // provider quotes identifiers ([name] on MS SQL, "name" on PostgreSQL).
                var builder = System.Data.Common.DbProviderFactories.GetFactory(conn).CreateCommandBuilder();
                // Only bracketed runs of word characters are rewritten. For example,
                // [queue_status] becomes the provider-quoted form of queue_status, while @max_date
                // and plain column names pass through unchanged.
                sql = System.Text.RegularExpressions.Regex.Replace(sql, @"\[(\w+)\]", m => builder.QuoteIdentifier(m.Groups[1].Value));

                comm.CommandText = sql;

                // Parameter names are used exactly as given, including the @ prefix, so they must
                // match the placeholders in the SQL text.
                foreach (var item in pars)
                {
                    var par = comm.CreateParameter();
                    par.ParameterName = item.Key;
                    par.Value = item.Value;
                    comm.Parameters.Add(par);
                }

                // Logs the statement after quoting, as it is sent, but not the parameter values.
                Log(comm.CommandText);

                var res = comm.ExecuteNonQuery();
                
                Log("Изменения затронули {0} записей.", res);
                
                return res;
            }
        }
    }
}
