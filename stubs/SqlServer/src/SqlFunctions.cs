// Stand-in for SQL Server's built-in functions that SQLite lacks (dates, NEWID, LEN, CHARINDEX, ...),
// registered on every SQLite connection. Dates travel as text "yyyy-MM-dd HH:mm:ss.fff".
using System;
using System.Globalization;
using System.Linq;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>
    /// Values arrive as long, double, string, byte array or null, and a thrown .NET exception
    /// becomes a SQLite error carrying .NET's message instead of a SQL Server error number.
    /// </summary>
    internal static class SqlFunctions
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss.fff";

        internal static DateTime ParseDate(string s) =>
            DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);

        /// <summary>On SQL Server's datetime grid (1/300 s), as the value will read back.</summary>
        internal static string Text(DateTime d)
        {
            long ticks300 = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
            var onGrid = d.Date.AddMilliseconds(Math.Round(ticks300 / 0.3));
            return onGrid.ToString(Format, CultureInfo.InvariantCulture);
        }

        private static DateTime? Date(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return ParseDate(s);
                case long l: return new DateTime(1900, 1, 1).AddDays(l);
                case double d: return new DateTime(1900, 1, 1).AddDays(d);
                default: return null;
            }
        }

        internal static void Register(sqlite3 db)
        {
            Fn(db, "GETDATE", 0, a => Text(DateTime.Now), false);
            // Both go through the 1/300 s grid, unlike SQL Server, where they keep datetime2's
            // 100-nanosecond precision.
            Fn(db, "SYSDATETIME", 0, a => Text(DateTime.Now), false);
            Fn(db, "GETUTCDATE", 0, a => Text(DateTime.UtcNow), false);
            Fn(db, "SYSUTCDATETIME", 0, a => Text(DateTime.UtcNow), false);
            // The GUID text is lower case, whereas SQL Server shows a uniqueidentifier in upper
            // case.
            Fn(db, "NEWID", 0, a => Guid.NewGuid().ToString(), false);
            Fn(db, "LEN", 1, a => a[0] == null ? null : (object)(long)Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length);
            Fn(db, "REVERSE", 1, a => a[0] == null ? null : new string(Convert.ToString(a[0], CultureInfo.InvariantCulture).Reverse().ToArray()));
            // Strings count two bytes per character and numbers eight, whereas SQL Server gives
            // one per varchar character and four for int.
            Fn(db, "DATALENGTH", 1, a => a[0] == null ? null : a[0] is byte[] b ? b.Length : a[0] is string s ? s.Length * 2L : (object)8L);
            Fn(db, "CHARINDEX", 2, a => a[0] == null || a[1] == null ? null : (object)(long)(a[1].ToString().IndexOf(a[0].ToString(), StringComparison.OrdinalIgnoreCase) + 1));
            Fn(db, "CHARINDEX", 3, a =>
            {
                if (a[0] == null || a[1] == null) return null;
                var s = a[1].ToString();
                int start = Math.Max(0, (int)Convert.ToInt64(a[2]) - 1);
                return start >= s.Length ? 0L : (object)(long)(s.IndexOf(a[0].ToString(), start, StringComparison.OrdinalIgnoreCase) + 1);
            });
            Fn(db, "SQLADD", 2, a =>
            {
                if (a[0] == null || a[1] == null) return null;
                if (a[0] is string || a[1] is string || a[0] is byte[] || a[1] is byte[])
                    return Convert.ToString(a[0], CultureInfo.InvariantCulture) + Convert.ToString(a[1], CultureInfo.InvariantCulture);
                if (a[0] is long x && a[1] is long y) return x + y;
                return Convert.ToDouble(a[0]) + Convert.ToDouble(a[1]);
            });
            Fn(db, "SQLRIGHT", 2, a =>
            {
                if (a[0] == null || a[1] == null) return null;
                var s = a[0].ToString();
                int n = (int)Math.Min(s.Length, Convert.ToInt64(a[1]));
                return s.Substring(s.Length - n);
            });
            // A negative count throws and a NULL count gives an empty string, where SQL Server
            // returns NULL for both; SPACE below does likewise.
            Fn(db, "REPLICATE", 2, a => a[0] == null ? null : new System.Text.StringBuilder().Insert(0, a[0].ToString(), (int)Convert.ToInt64(a[1])).ToString());
            Fn(db, "SPACE", 1, a => new string(' ', (int)Convert.ToInt64(a[0])));
            // Always a double, whereas SQL Server keeps an integer argument's type.
            Fn(db, "CEILING", 1, a => a[0] == null ? null : (object)Math.Ceiling(Convert.ToDouble(a[0])));
            Fn(db, "FLOOR", 1, a => a[0] == null ? null : (object)Math.Floor(Convert.ToDouble(a[0])));
            Fn(db, "POWER", 2, a => a[0] == null || a[1] == null ? null : (object)Math.Pow(Convert.ToDouble(a[0]), Convert.ToDouble(a[1])));
            Fn(db, "ROUND", 3, a =>
            {
                if (a[0] == null || a[1] == null) return null;
                double x = Convert.ToDouble(a[0]), scale = Math.Pow(10, Convert.ToInt64(a[1]));
                return a[2] != null && Convert.ToDouble(a[2]) != 0 ? Math.Truncate(x * scale) / scale : Math.Round(x * scale, MidpointRounding.AwayFromZero) / scale;
            });
            Fn(db, "SQUARE", 1, a => a[0] == null ? null : (object)(Convert.ToDouble(a[0]) * Convert.ToDouble(a[0])));
            Fn(db, "ISNUMERIC", 1, a => a[0] is long || a[0] is double || (a[0] is string s && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) ? 1L : 0L);
            Fn(db, "SQLBIT", 1, a => a[0] == null ? null : a[0] is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : 0L) : (object)(Convert.ToDouble(a[0]) != 0 ? 1L : 0L));
            Fn(db, "SQLTEXT", 1, a => a[0] == null ? null : a[0] is double d ? d.ToString(CultureInfo.InvariantCulture) : a[0] is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : Convert.ToString(a[0], CultureInfo.InvariantCulture));
            Fn(db, "SQLDATETIME", 1, a => Date(a[0]) is DateTime d ? Text(d) : null);
            Fn(db, "SQLDATE", 1, a => Date(a[0]) is DateTime d ? Text(d.Date) : null);
            Fn(db, "YEAR", 1, a => Date(a[0])?.Year);
            Fn(db, "MONTH", 1, a => Date(a[0])?.Month);
            Fn(db, "DAY", 1, a => Date(a[0])?.Day);
            Fn(db, "DATEADD", 3, a =>
            {
                var d = Date(a[2]);
                if (d == null || a[1] == null) return null;
                double n = Convert.ToDouble(a[1]);
                switch (Part(a[0]))
                {
                    case "year": return Text(d.Value.AddYears((int)n));
                    case "quarter": return Text(d.Value.AddMonths(3 * (int)n));
                    case "month": return Text(d.Value.AddMonths((int)n));
                    // A fractional week count is not truncated (1.5 adds 10.5 days), unlike SQL
                    // Server, which drops the fraction.
                    case "week": return Text(d.Value.AddDays(7 * n));
                    case "day": return Text(d.Value.AddDays((long)n));
                    case "hour": return Text(d.Value.AddHours((long)n));
                    case "minute": return Text(d.Value.AddMinutes((long)n));
                    case "second": return Text(d.Value.AddSeconds((long)n));
                    case "millisecond": return Text(d.Value.AddMilliseconds((long)n));
                    default: return Text(d.Value.AddTicks((long)n / 100));
                }
            });
            Fn(db, "DATEDIFF", 3, a =>
            {
                var x = Date(a[1]); var y = Date(a[2]);
                if (x == null || y == null) return null;
                DateTime s = x.Value, e = y.Value;
                switch (Part(a[0]))
                {
                    case "year": return (long)(e.Year - s.Year);
                    case "quarter": return (long)((e.Year - s.Year) * 4 + (e.Month - 1) / 3 - (s.Month - 1) / 3);
                    case "month": return (long)((e.Year - s.Year) * 12 + e.Month - s.Month);
                    case "week": return (long)Math.Floor((e.Date.AddDays(-(int)e.DayOfWeek) - s.Date.AddDays(-(int)s.DayOfWeek)).TotalDays / 7);
                    case "day": return (long)(e.Date - s.Date).TotalDays;
                    case "hour": return (long)Math.Floor((Trunc(e, TimeSpan.TicksPerHour) - Trunc(s, TimeSpan.TicksPerHour)).TotalHours);
                    case "minute": return (long)Math.Floor((Trunc(e, TimeSpan.TicksPerMinute) - Trunc(s, TimeSpan.TicksPerMinute)).TotalMinutes);
                    case "second": return (long)Math.Floor((Trunc(e, TimeSpan.TicksPerSecond) - Trunc(s, TimeSpan.TicksPerSecond)).TotalSeconds);
                    case "millisecond": return (long)(e - s).TotalMilliseconds;
                    default: return (e - s).Ticks / 10;
                }
            });
            Fn(db, "DATEPART", 2, a =>
            {
                var x = Date(a[1]);
                if (x == null) return null;
                var d = x.Value;
                switch (Part(a[0]))
                {
                    case "year": return (long)d.Year;
                    case "quarter": return (long)((d.Month - 1) / 3 + 1);
                    case "month": return (long)d.Month;
                    case "dayofyear": return (long)d.DayOfYear;
                    case "day": return (long)d.Day;
                    // Weeks start on Sunday and Sunday is weekday 1, whatever SQL Server's
                    // DATEFIRST setting would say.
                    case "week": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                    case "weekday": return (long)d.DayOfWeek + 1;
                    case "hour": return (long)d.Hour;
                    case "minute": return (long)d.Minute;
                    case "second": return (long)d.Second;
                    case "millisecond": return (long)d.Millisecond;
                    default: return 0L;
                }
            });
            Fn(db, "DATENAME", 2, a =>
            {
                var x = Date(a[1]);
                if (x == null) return null;
                switch (Part(a[0]))
                {
                    case "month": return x.Value.ToString("MMMM", CultureInfo.InvariantCulture);
                    case "weekday": return x.Value.DayOfWeek.ToString();
                    // Only month and weekday get names, always in English; other parts give NULL,
                    // unlike SQL Server.
                    default: return null;
                }
            });
        }

        private static DateTime Trunc(DateTime d, long ticks) => new DateTime(d.Ticks - d.Ticks % ticks);

        private static string Part(object p)
        {
            switch ((p?.ToString() ?? "").ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // An unrecognised name runs as microsecond instead of raising SQL Server's error.
                default: return "microsecond";
            }
        }

        private static void Fn(sqlite3 db, string name, int args, Func<object[], object> f, bool deterministic = true)
        {
            int flags = raw.SQLITE_UTF8 | (deterministic ? raw.SQLITE_DETERMINISTIC : 0);
            raw.sqlite3_create_function(db, name, args, flags, null, (ctx, user, values) =>
            {
                try
                {
                    var a = new object[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        switch (raw.sqlite3_value_type(values[i]))
                        {
                            case raw.SQLITE_INTEGER: a[i] = raw.sqlite3_value_int64(values[i]); break;
                            case raw.SQLITE_FLOAT: a[i] = raw.sqlite3_value_double(values[i]); break;
                            case raw.SQLITE_TEXT: a[i] = raw.sqlite3_value_text(values[i]).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: a[i] = raw.sqlite3_value_blob(values[i]).ToArray(); break;
                            default: a[i] = null; break;
                        }
                    }
                    switch (f(a))
                    {
                        case null: raw.sqlite3_result_null(ctx); break;
                        case long l: raw.sqlite3_result_int64(ctx, l); break;
                        case int i: raw.sqlite3_result_int64(ctx, i); break;
                        case double d: raw.sqlite3_result_double(ctx, d); break;
                        case byte[] b: raw.sqlite3_result_blob(ctx, b); break;
                        case object o: raw.sqlite3_result_text(ctx, Convert.ToString(o, CultureInfo.InvariantCulture)); break;
                    }
                }
                catch (Exception e)
                {
                    raw.sqlite3_result_error(ctx, e.Message);
                }
            });
        }
    }
}
