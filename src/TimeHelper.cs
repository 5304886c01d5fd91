/*
 * Gives today's local date as year-month-day text.
 */
using System;
using System.Globalization;

public class TimeHelper
{
    //今天的日期，如 2026-12-18
    public static string GetDateNow()
    {
        return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
