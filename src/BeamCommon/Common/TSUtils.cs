/*
 * Builds calendar feature series for time-series data and provides small sequence helpers. The
 * Easter methods share one pattern. A seek loop finds the first entry of AllEasterMonths that is
 * strictly after the start date. A lazy iterator then steps the start date forward one month or
 * one week per element and emits a value relative to that entry, advancing the index once the step
 * reaches the entry's month or week. Each series ends after the last table entry has been passed.
 * The weekly ones use SameWeek, DaysToNext and WeekInYear, which group days into Monday-to-Sunday
 * weeks through the Sunday on or after a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace BeamCommon
{
    public static class TsUtils
    {
        /// <summary>
        /// Drops leading zeros only; zeros after the first nonzero value are kept. An all-zero
        /// input gives an empty sequence.
        /// </summary>
        public static IEnumerable<double> Trim(IEnumerable<double> data)
        {
            return data.SkipWhile(a => a == 0);
        }
        /// <summary>
        /// Removes the last count items by reversing, skipping and reversing back, which buffers
        /// the whole input. A count at or above the length gives an empty sequence.
        /// </summary>
        public static IEnumerable<double> TrimEnd(IEnumerable<double> data, int count)
        {
            return data.Reverse().Skip(count).Reverse();
        }
        /// <summary>
        /// Repeats ts cyclically up to length items. It appends times = length / count extra
        /// copies, so there are (times + 1) * count items, which is at least length, before Take.
        /// For a, b, c and length 7, times is 2, nine items are built and a b c a b c a is
        /// returned. An empty ts makes the integer division throw DivideByZeroException.
        /// </summary>
        public static IEnumerable<double> LoopTake(this IEnumerable<double> ts, int length)
        {
            int count = ts.Count();
            int times = length / count;
            IEnumerable<double> div = ts;
            for (int i = 0; i < times; i++)
            {
                div = div.Concat(ts);
            }
            return div.Take(length);
        }
        /// <summary>
        /// Gives the same result as TrimEnd but goes through Count, so the input is enumerated
        /// twice. If count exceeds the length, Take receives a negative number and returns an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<double> SkipEnd(this IEnumerable<double> data, int count)
        {
            return data.Take(data.Count() - count);
        }
        /// <summary>
        /// Returns the final count items in their original order; a count larger than the length
        /// returns everything.
        /// </summary>
        public static IEnumerable<double> Last(this IEnumerable<double> data, int count)
        {
            return data.Reverse().Take(count).Reverse();
        }
        /// <summary>
        /// Extension form of Trim: leading zeros are skipped and later zeros are kept.
        /// </summary>
        public static IEnumerable<double> TrimZeros(this IEnumerable<double> data)
        {
            return data.SkipWhile(a => a == 0);
        }
        /// <summary>
        /// Holds one date per year in ascending order; every seek loop depends on that order, so
        /// added entries must keep it sorted. Each string has a tab between year and month and is
        /// parsed with the invariant culture so the English month names parse under any current
        /// culture. The parsed dates have no time part.
        /// </summary>
        public static DateTime[] AllEasterMonths = new DateTime[] { DateTime.Parse("1994 	April 3", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("1995 	April 16", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("1996 	April 7", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("1997 	March 30", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("1998 	April 12", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("1999 	April 4", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2000 	April 23", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2001 	April 15", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2002 	March 31", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2003 	April 20", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2004 	April 11", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2005 	March 27", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2006 	April 16", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2007 	April 8", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2008 	March 23", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2009 	April 12", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2010 	April 4", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2011 	April 24", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2012 	April 8", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2013 	March 31", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2014 	April 20", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2015 	April 5", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2016 	March 27", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2017 	April 16", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2018 	April 1", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2019 	April 21", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2020 	April 12", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2021 	April 4", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2022 	April 17", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2023 	April 9", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2024 	March 31", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2025 	April 20", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2026 	April 5", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2027 	March 28", CultureInfo.InvariantCulture),
                                                                    DateTime.Parse("2028 	April 16", CultureInfo.InvariantCulture) };

        /// <summary>
        /// Monthly series giving the day of the month on which the upcoming entry falls in the
        /// month that holds it, and 0 in every other month.
        /// </summary>
        public static IEnumerable<double> EasterDayMonth(DateTime from)
        {
            int index = 0;
            // The seek stops at the first entry later than from, so a start on or after an entry's
            // day skips that entry and its month yields 0. If from is on or after every entry,
            // index ends at Length and nothing is yielded.
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (last.Year == from.Year && last.Month == from.Month)
                {
                    index++;
                    yield return last.Day;
                }
                else
                {

                    yield return 0;
                }
                // AddMonths clamps the day to the month's length, so a start on day 31 drifts to
                // an earlier day, but year and month still advance by exactly one per element.
                from = from.AddMonths(1);
            }

        }
        /// <summary>
        /// Monthly signed day count from the entry to the first day of each month. Months up to the
        /// entry within its year give zero or negative values, counting days still to go. Later
        /// months give positive days since the entry.
        /// </summary>
        public static IEnumerable<double> EasterMonthDaysTo(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (last.Year == from.Year && last.Month == from.Month)
                {
                    // The index moves on, but last still holds the matched entry, so the entry's
                    // own month is measured against it.
                    index++;
                }

                DateTime firstOfMonth = new DateTime(from.Year, from.Month, 1);
                // After the entry's month, index points at next year's entry, whose year differs,
                // so index - 1 measures from the entry just passed. For an entry on day 16 of a
                // 30-day month, that month gives 1 - 16 = -15 and the next month gives 15.
                if (firstOfMonth.Year != last.Year)
                {
                    yield return (firstOfMonth - AllEasterMonths[index - 1]).Days;
                }
                else
                {
                    yield return (firstOfMonth - last).Days;
                }
                from = from.AddMonths(1);
            }
        }
        /// <summary>
        /// Monthly indicator: 1 in the month holding the upcoming entry, otherwise 0.
        /// </summary>
        public static IEnumerable<double> EasterMonth(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (last.Year == from.Year && last.Month == from.Month)
                {
                    index++;
                    yield return 1;
                }
                else
                {

                    yield return 0;
                }
                from = from.AddMonths(1);
            }

        }
        /// <summary>
        /// Yields 0 while the month's year matches the upcoming entry's year, including the entry's
        /// month because last still holds it. After that, months give 1 until January, when the
        /// next entry's year matches again.
        /// </summary>
        public static IEnumerable<double> EasterMonthPast(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (last.Year == from.Year && last.Month == from.Month)
                {
                    index++;
                }

                yield return last.Year == from.Year ? 0 : 1;
                from = from.AddMonths(1);
            }
        }
        /// <summary>
        /// Weekly indicator: 1 for the Monday-to-Sunday week containing the upcoming entry,
        /// otherwise 0. from moves 7 days per element, keeping its weekday.
        /// </summary>
        public static IEnumerable<double> EasterWeek(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (SameWeek(last, from))
                {
                    index++;
                    yield return 1;
                }
                else
                {
                    yield return 0;
                }

                from = from.AddDays(7);
            }
        }
        /// <summary>
        /// Weekly signed count: the WeekInYear of the entry's anchor Sunday minus that of from's
        /// anchor Sunday, and 0 in the entry's own week.
        /// </summary>
        public static IEnumerable<double> EasterWeeksTo(DateTime from)
        {
            int index = 0;
            for (index=0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (SameWeek(last, from))
                {
                    index++;
                    yield return 0;
                }
                else
                {
                    // Taking the Sunday on or after a date and subtracting 7 gives the Sunday just
                    // before its Monday-to-Sunday week; for a Sunday it gives the Sunday one week
                    // earlier.
                    DateTime mondayNext = last.AddDays(DaysToNext(last, DayOfWeek.Sunday) - 7);
                    DateTime mondayFrom = from.AddDays(DaysToNext(from, DayOfWeek.Sunday) - 7);
                    // Once the entry's week has passed, index points at next year's entry, so the
                    // previous entry is used and the value turns negative as weeks since. Before
                    // the entry in the same year it is positive weeks to go. The years compared
                    // are those of the anchor Sundays, not of from itself.
                    if (mondayFrom.Year != mondayNext.Year)
                    {
                        DateTime prevEaster = AllEasterMonths[index - 1];
                        mondayNext = prevEaster.AddDays(DaysToNext(prevEaster, DayOfWeek.Sunday) - 7);
                    }
                    double val = WeekInYear(mondayNext) - WeekInYear(mondayFrom);
                    yield return val;
                }

                from = from.AddDays(7);
            }
        }
        /// <summary>
        /// Same as EasterWeeksTo except negative values become 0, so weeks after the entry give 0
        /// until the anchor year turns.
        /// </summary>
        public static IEnumerable<double> EasterWeeksToThenZero(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (SameWeek(last, from))
                {
                    index++;
                    yield return 0;
                }
                else
                {
                    DateTime mondayNext = last.AddDays(DaysToNext(last, DayOfWeek.Sunday) - 7);
                    DateTime mondayFrom = from.AddDays(DaysToNext(from, DayOfWeek.Sunday) - 7);
                    if (mondayFrom.Year != mondayNext.Year)
                    {
                        DateTime prevEaster = AllEasterMonths[index - 1];
                        mondayNext = prevEaster.AddDays(DaysToNext(prevEaster, DayOfWeek.Sunday) - 7);
                    }
                    double val = WeekInYear(mondayNext) - WeekInYear(mondayFrom);
                    yield return val < 0 ? 0 : val;
                }

                from = from.AddDays(7);
            }
        }
        /// <summary>
        /// Weekly indicator: 1 for weeks after the entry whose anchor Sunday is still in the
        /// entry's year, otherwise 0.
        /// </summary>
        public static IEnumerable<double> EasterWeeksPast(DateTime from)
        {
            int index = 0;
            for (index = 0; index < AllEasterMonths.Length; index++)
            {
                if (from.CompareTo(AllEasterMonths[index]) >= 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            for (; index < AllEasterMonths.Length;)
            {
                DateTime last = AllEasterMonths[index];
                if (SameWeek(last, from))
                {
                    index++;
                    yield return 0;
                }
                else
                {
                    DateTime mondayNext = last.AddDays(DaysToNext(last, DayOfWeek.Sunday) - 7);
                    DateTime mondayFrom = from.AddDays(DaysToNext(from, DayOfWeek.Sunday) - 7);
                    if (mondayFrom.Year != mondayNext.Year)
                    {
                        yield return 1;
                    }
                    else
                    {
                        yield return 0;
                    }
                }

                from = from.AddDays(7);
            }
        }

        /// <summary>
        /// Shared calendar used only for week numbering in WeekInYear.
        /// </summary>
        static GregorianCalendar cal = new GregorianCalendar(GregorianCalendarTypes.Localized);

        /// <summary>
        /// Numbers the week of the Sunday on or after date, with week 1 starting January 1 and
        /// later weeks starting Monday. That Sunday closes its Monday-to-Sunday week, so all seven
        /// days of such a week get the same number. A Wednesday maps to the Sunday four days later,
        /// and a Sunday maps to itself.
        /// </summary>
        public static int WeekInYear(DateTime date)
        {
            DateTime d = date.AddDays(DaysToNext(date, DayOfWeek.Sunday));
            d.AddDays(-7);
            return cal.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
        }
        
        /// <summary>
        /// True when both dates have the same anchor Sunday, that is, when they fall in the same
        /// Monday-to-Sunday week. A Monday and the following Sunday match; a Sunday and the next
        /// Monday do not.
        /// </summary>
        private static bool SameWeek(DateTime one, DateTime two)
        {
            DateTime pr1 = one.AddDays(DaysToNext(one, DayOfWeek.Sunday) - 7);
            DateTime pr2 = two.AddDays(DaysToNext(two, DayOfWeek.Sunday) - 7);
            return pr1 == pr2;
        }

        /// <summary>
        /// Uses DayOfWeek numbering, with Sunday as 0 through Saturday as 6. Every call in this
        /// class targets Sunday: a Sunday gives 0 and any other day d gives 7 - d. For example,
        /// Wednesday (3) gives 4, the number of days forward to the Sunday on or after the date.
        /// </summary>
        private static int DaysToNext(DateTime date, DayOfWeek dow)
        {
            int d = (int)date.DayOfWeek;
            int dd = (int)dow;
            if (d == dd)
                return 0;
            if (dd < d)
                return 7 - d + dd;

            return d - dd;
        }
    }
}
