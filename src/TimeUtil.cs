/*
 * Static time helpers that give the current Unix time in seconds, minute:second text for the
 * countdown, and a year-month-day string for a Unix timestamp.
 */
using System;
using UnityEngine;

public class TimeUtil
{
    public static int GetTime()
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        long unixSeconds = now.ToUnixTimeSeconds();
        return (int) unixSeconds;
    }

    /// <summary>
    /// Only the Minutes and Seconds parts are used, without padding: 125 gives "2:5", and 3725 also
    /// gives "2:5" because the hour is dropped.
    /// </summary>
    public static string formatTime(int sescond)
    {
        TimeSpan time = new TimeSpan(0, 0, sescond);
        return time.Minutes.ToString() + ":" + time.Seconds.ToString();
    }

    /// <summary>
    /// The base time is eight hours past the Unix epoch, so timestamp 0 gives "1970-1-1" and 57600
    /// gives "1970-1-2".
    /// </summary>
    public static string GetDateTimeSeconds(long timestamp)
    {
        var tick = timestamp * TimeSpan.TicksPerSecond;  //把传入的时间转换为相对于1970年的ticks时间
        DateTime time = new DateTime(1970, 1, 1, 8, 0, 0);//格式可以自己修改
        long newtick = time.Ticks + tick; //相对于1970年的ticks时间加上传入的ticks时间，得到一个新的时间的ticks时间
        DateTime newtime = new DateTime(newtick); //把ticks时间转换成datetime
        return newtime.Year.ToString() + "-" + newtime.Month.ToString() + "-" + newtime.Day.ToString();
    }
}
