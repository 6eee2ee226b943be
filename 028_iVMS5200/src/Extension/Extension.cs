using System;

namespace iVMS5200.Extension
{
    /// <summary>
    /// Extension method: conver DataTime to int,and conver int to DataTime
    /// </summary>
    public static class Extension
    {
        //计算时差，可以计算出DataTime类型的UTC时间（为后端iVmsManager程序设计的）！
        public static int ToTimetUtc(this DateTime In)
        {
            // Kind is Unspecified, so the subtraction below is taken on wall-clock values with no
            // zone conversion.
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan result = In - start;
            //左加右减。DataTime是本地时间，服务端会计算成时区的UTC时间

            //使用标准的 协调世界时（UTC）进行计算
            double utc = (DateTime.Now.ToUniversalTime() - DateTime.Now).TotalSeconds;

            // Adds the signed local-to-UTC gap to the local seconds. In UTC+8 local 1970-01-02
            // 00:00 gives 86400 - 28800 = 57600.
            double TimetUTC = result.TotalSeconds + utc;
            // Math.Abs turns times before the epoch into positive counts, and Convert.ToInt32
            // throws OverflowException past 2147483647 seconds.
            int ReTimetUTC = Convert.ToInt32(Math.Abs(TimetUTC));
            //左加右减
            return ReTimetUTC;
        }

        //计算时差，可以计算出DataTime类型在地区（或苹果机器）的Timet时间！
        public static int ToTimet(this DateTime In)
        {
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan result = In - start;
            // Raw wall-clock seconds with no zone offset, for example 1970-01-01 01:00 gives 3600.
            int resultInt = Convert.ToInt32(Math.Abs(result.TotalSeconds));
            //左加右减
            return resultInt;
        }

        /// <summary>
        /// 将timet格式时间（UTC，总描述）转换为标准的DateTime格式 的 苹果机器！
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(double time)
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            //计算当前的时差
            double utc = (DateTime.Now.ToUniversalTime() - DateTime.Now).TotalSeconds;

            // Takes the signed local-to-UTC gap away, so in UTC+8 an input of 57600 gives 86400
            // and yields 1970-01-02 00:00. Because the gap is taken from DateTime.Now, results can
            // shift by an hour across a daylight-saving change.
            double centTime = time - utc;
            //左加右减
            DateTime reDataTime = startTime.AddSeconds(centTime);
            return reDataTime;
        }
    }
}
