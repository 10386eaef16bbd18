/*
 * Compares DateTime values in reverse order, so a sort using this comparer lists the newest first.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.ViewModels.ActivityLog
{
    public class CustomDateTimeComparer : IComparer<DateTime>
    {
        public int Compare(DateTime x, DateTime y)
        {
            return y.CompareTo(x);
        }
    }
}
