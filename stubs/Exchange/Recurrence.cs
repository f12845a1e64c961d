// Stand-in for the EWS Managed API: recurrence patterns. The server expands them into
// occurrences (1-based indices) for FirstOccurrence and BindToOccurrence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
  /// <summary>
  /// The days are fixed when the collection is created and can only be enumerated, whereas the EWS
  /// DayOfTheWeekCollection also offers Add, Remove and Clear.
  /// </summary>
  [Serializable]
  public class DayOfTheWeekCollection : IEnumerable<DayOfTheWeek>
  {
    readonly List<DayOfTheWeek> FDays;
    internal DayOfTheWeekCollection(IEnumerable<DayOfTheWeek> ADays) { FDays = ADays.ToList(); }
    public IEnumerator<DayOfTheWeek> GetEnumerator() { return FDays.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  [Serializable]
  public abstract class Recurrence
  {
    DateTime? FEndDate;
    int? FNumberOfOccurrences;
    const int MaxOccurrences = 1000;

    internal Recurrence(DateTime AStartDate) { StartDate = AStartDate; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get { return FEndDate; } set { FEndDate = value; FNumberOfOccurrences = null; } }
    public int? NumberOfOccurrences { get { return FNumberOfOccurrences; } set { FNumberOfOccurrences = value; FEndDate = null; } }
    public bool HasEnd { get { return FEndDate != null || FNumberOfOccurrences != null; } }
    public void NeverEnds() { FEndDate = null; FNumberOfOccurrences = null; }

    internal abstract bool Matches(DateTime ADay);

    /// <summary>The occurrence starts from StartDate on (a series without end stops after 1000 or 100 years).</summary>
    internal List<DateTime> Occurrences(TimeSpan ATimeOfDay)
    {
      List<DateTime> lResult = new List<DateTime>();
      for (DateTime lDay = StartDate.Date; lDay < StartDate.Date.AddYears(100) && lResult.Count < (FNumberOfOccurrences ?? MaxOccurrences)
        && (FEndDate == null || lDay <= FEndDate.Value.Date); lDay = lDay.AddDays(1))
        if (Matches(lDay)) lResult.Add(lDay + ATimeOfDay);
      return lResult;
    }

    static bool DayMatches(DayOfTheWeek AWeekDay, DateTime ADay)
    {
      int lDow = (int)ADay.DayOfWeek;
      switch (AWeekDay)
      {
        case DayOfTheWeek.Day: return true;
        case DayOfTheWeek.Weekday: return lDow >= 1 && lDow <= 5;
        case DayOfTheWeek.WeekendDay: return lDow == 0 || lDow == 6;
        default: return lDow == (int)AWeekDay;
      }
    }

    static bool RelativeMatches(DayOfTheWeek AWeekDay, DayOfTheWeekIndex AIndex, DateTime ADay)
    {
      List<DateTime> lDays = Enumerable.Range(1, DateTime.DaysInMonth(ADay.Year, ADay.Month))
        .Select(d => new DateTime(ADay.Year, ADay.Month, d)).Where(d => DayMatches(AWeekDay, d)).ToList();
      return ADay == (AIndex == DayOfTheWeekIndex.Last ? lDays.Last() : lDays[(int)AIndex]);
    }

    static bool DayOfMonthMatches(int ADayOfMonth, DateTime ADay)
    {
      return ADay.Day == Math.Min(ADayOfMonth, DateTime.DaysInMonth(ADay.Year, ADay.Month));
    }

    [Serializable]
    public abstract class IntervalPattern : Recurrence
    {
      internal IntervalPattern(DateTime AStartDate, int AInterval) : base(AStartDate)
      {
        if (AInterval < 1) throw new ArgumentOutOfRangeException("interval", "The interval must be greater than or equal to 1.");
        Interval = AInterval;
      }
      /// <summary>
      /// Interval is read-only here, so it can only be checked against the minimum of 1 in the
      /// constructor; in EWS IntervalPattern.Interval also has a public setter that performs the
      /// same check.
      /// </summary>
      public int Interval { get; private set; }
      internal int MonthsFromStart(DateTime ADay) { return (ADay.Year - StartDate.Year) * 12 + ADay.Month - StartDate.Month; }
    }

    [Serializable]
    public class DailyPattern : IntervalPattern
    {
      public DailyPattern(DateTime AStartDate, int AInterval) : base(AStartDate, AInterval) { }
      internal override bool Matches(DateTime ADay) { return (ADay - StartDate.Date).Days % Interval == 0; }
    }

    [Serializable]
    public class WeeklyPattern : IntervalPattern
    {
      public WeeklyPattern(DateTime AStartDate, int AInterval, params DayOfTheWeek[] ADaysOfTheWeek) : base(AStartDate, AInterval)
      {
        DaysOfTheWeek = new DayOfTheWeekCollection(ADaysOfTheWeek.Distinct().OrderBy(d => d));
      }
      public DayOfTheWeekCollection DaysOfTheWeek { get; private set; }
      internal override bool Matches(DateTime ADay)
      {
        DateTime lFirstWeek = StartDate.Date.AddDays(-(int)StartDate.DayOfWeek);
        return DaysOfTheWeek.Any(d => DayMatches(d, ADay)) && (ADay.AddDays(-(int)ADay.DayOfWeek) - lFirstWeek).Days / 7 % Interval == 0;
      }
    }

    [Serializable]
    public class MonthlyPattern : IntervalPattern
    {
      public MonthlyPattern(DateTime AStartDate, int AInterval, int ADayOfMonth) : base(AStartDate, AInterval) { DayOfMonth = ADayOfMonth; }
      public int DayOfMonth { get; private set; }
      internal override bool Matches(DateTime ADay) { return MonthsFromStart(ADay) % Interval == 0 && DayOfMonthMatches(DayOfMonth, ADay); }
    }

    [Serializable]
    public class RelativeMonthlyPattern : IntervalPattern
    {
      public RelativeMonthlyPattern(DateTime AStartDate, int AInterval, DayOfTheWeek ADayOfTheWeek, DayOfTheWeekIndex ADayOfTheWeekIndex) : base(AStartDate, AInterval)
      {
        DayOfTheWeek = ADayOfTheWeek;
        DayOfTheWeekIndex = ADayOfTheWeekIndex;
      }
      public DayOfTheWeek DayOfTheWeek { get; private set; }
      public DayOfTheWeekIndex DayOfTheWeekIndex { get; private set; }
      internal override bool Matches(DateTime ADay) { return MonthsFromStart(ADay) % Interval == 0 && RelativeMatches(DayOfTheWeek, DayOfTheWeekIndex, ADay); }
    }

    [Serializable]
    public class YearlyPattern : Recurrence
    {
      public YearlyPattern(DateTime AStartDate, Month AMonth, int ADayOfMonth) : base(AStartDate) { Month = AMonth; DayOfMonth = ADayOfMonth; }
      public Month Month { get; private set; }
      public int DayOfMonth { get; private set; }
      internal override bool Matches(DateTime ADay) { return ADay.Month == (int)Month && DayOfMonthMatches(DayOfMonth, ADay); }
    }

    [Serializable]
    public class RelativeYearlyPattern : Recurrence
    {
      public RelativeYearlyPattern(DateTime AStartDate, Month AMonth, DayOfTheWeek ADayOfTheWeek, DayOfTheWeekIndex ADayOfTheWeekIndex) : base(AStartDate)
      {
        Month = AMonth;
        DayOfTheWeek = ADayOfTheWeek;
        DayOfTheWeekIndex = ADayOfTheWeekIndex;
      }
      public Month Month { get; private set; }
      public DayOfTheWeek DayOfTheWeek { get; private set; }
      public DayOfTheWeekIndex DayOfTheWeekIndex { get; private set; }
      internal override bool Matches(DateTime ADay) { return ADay.Month == (int)Month && RelativeMatches(DayOfTheWeek, DayOfTheWeekIndex, ADay); }
    }
  }
}
