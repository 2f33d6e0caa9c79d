// Stand-in backend: activity series as the app sends them, their expansion into occurrences for
// searchinclusive, and the premade routines (Morning/School/Work) the server defines.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Backend;

// Member names are those of the body the app posts to /api/activities, so it deserializes straight in.
// ActivityId is the series id; StartTime/EndTime are those of its first occurrence (UTC).
class Series
{
    public string ActivityId, OriginalActivityId, ProfileId, Title, Description, IconId, ProgressBarColorHex;
    public DateTime StartTime, EndTime;
    public int NotifyBeforeEnd, ReminderBeforeStart, VibrationStrength, Stars, StarsStartTime, StarsEndTime, ProgressBarColor;
    public bool EnableNotifyBeforeEnd, EnableNotifyStart, EnableNotifyHalfway, EnableReminderBeforeStart, UseProgressbarCountdown, AllowEarlyStart, AllowEarlyEnd;
    public int[] VibrationTimes;
    public RepeatSchedule ActivitySchedule = new();
    public List<long> Skips = new(); // indexes of deleted occurrences
}

// RepeatSettings: 0 NoRepeat, 1 Daily, 2 Weekdays, 3 Weekly, 4 EverySecondWeek (the app's enum).
class RepeatSchedule { public string ActivityScheduleId; public int RepeatSettings; public bool EnableEndDate; public DateTime? EndDate; }

static class Schedule
{
    // Repeats keep their local clock time across daylight-saving changes in the server's time zone (TZ).
    static readonly TimeZoneInfo Zone = TimeZoneInfo.Local;

    static int Step(Series s) => s.ActivitySchedule.RepeatSettings switch { 3 => 7, 4 => 14, _ => 1 };

    static bool Repeats(Series s) => s.ActivitySchedule.RepeatSettings is >= 1 and <= 4;

    // Occurrence k starts k steps (in local days) after the series start.
    public static DateTime StartOf(Series s, long k)
    {
        if (k == 0)
            return s.StartTime;
        DateTime local = DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(s.StartTime, Zone).AddDays(k * Step(s)), DateTimeKind.Unspecified);
        if (Zone.IsInvalidTime(local))
            local = local.AddHours(1);
        return TimeZoneInfo.ConvertTimeToUtc(local, Zone);
    }

    // Stable ids: the series id for the first occurrence, then a series-derived GUID ending in k.
    public static string OccurrenceId(Series s, long k) => k == 0 ? s.ActivityId : Prefix(s) + k.ToString("x12");

    public static long? IndexOf(Series s, string occurrenceId)
    {
        if (occurrenceId == s.ActivityId)
            return 0;
        string prefix = Prefix(s);
        if (occurrenceId != null && occurrenceId.StartsWith(prefix) && long.TryParse(occurrenceId[prefix.Length..], NumberStyles.HexNumber, null, out long k))
            return k;
        return null;
    }

    static string Prefix(Series s)
    {
        string h = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s.ActivityId))).ToLowerInvariant();
        return h[..8] + "-" + h[8..12] + "-" + h[12..16] + "-" + h[16..20] + "-";
    }

    // The index of the occurrence an app item names: by its id, else by its start time.
    public static long IndexFor(Series s, string occurrenceId, DateTime startUtc) =>
        IndexOf(s, occurrenceId) ?? Math.Max(0, (long)Math.Round((startUtc - s.StartTime).TotalDays / Step(s)));

    // Occurrences with start <= to and end >= from.
    public static IEnumerable<long> Occurrences(Series s, DateTime from, DateTime to)
    {
        TimeSpan length = s.EndTime - s.StartTime;
        if (!Repeats(s))
        {
            if (s.StartTime <= to && s.EndTime >= from && !s.Skips.Contains(0))
                yield return 0;
            yield break;
        }
        long k = Math.Max(0, (long)Math.Floor((from - length - s.StartTime).TotalDays / Step(s)) - 1);
        for (; ; k++)
        {
            DateTime start = StartOf(s, k);
            if (start > to || (s.ActivitySchedule.EnableEndDate && s.ActivitySchedule.EndDate != null && start > s.ActivitySchedule.EndDate))
                yield break;
            DayOfWeek day = TimeZoneInfo.ConvertTimeFromUtc(start, Zone).DayOfWeek;
            if (s.ActivitySchedule.RepeatSettings == 2 && (day == DayOfWeek.Saturday || day == DayOfWeek.Sunday))
                continue;
            if (start + length >= from && !s.Skips.Contains(k))
                yield return k;
        }
    }

    // One element of the searchinclusive answer: every key the app's parser reads, dates as yyyy-MM-ddTHH:mm:ssZ.
    // The app sends only the colour's number; the "#RRGGBB" it draws an emoji's disc with is made from it.
    public static object Out(Series s, long k, string baseUrl)
    {
        DateTime start = StartOf(s, k);
        var icon = Store.D.Icons.FirstOrDefault(i => i.IconId == s.IconId);
        return new
        {
            ActivityId = OccurrenceId(s, k), OriginalActivityId = s.ActivityId, s.ProfileId, s.Title, Description = s.Description ?? "", s.IconId,
            StartTime = Store.Z(start), EndTime = Store.Z(start + (s.EndTime - s.StartTime)),
            s.NotifyBeforeEnd, s.EnableNotifyBeforeEnd, s.EnableNotifyStart, s.EnableNotifyHalfway,
            s.EnableReminderBeforeStart, s.ReminderBeforeStart, s.VibrationStrength,
            StarsAwarded = false, s.Stars, s.StarsStartTime, s.StarsEndTime,
            s.UseProgressbarCountdown, s.ProgressBarColor, ProgressBarColorHex = "#" + s.ProgressBarColor.ToString("X6"), s.AllowEarlyStart, s.AllowEarlyEnd,
            Icon = Store.IconOut(icon, baseUrl) ?? new { IconId = s.IconId, Name = (string)null, Url = (string)null, Profile = (string)null, ProfileId = (string)null, Tags = (string)null, Public = false, Extension = (string)null, Deleted = false },
            ActivitySchedule = s.ActivitySchedule.EnableEndDate && s.ActivitySchedule.EndDate != null
                ? (object)new { s.ActivitySchedule.ActivityScheduleId, s.ActivitySchedule.RepeatSettings, s.ActivitySchedule.EnableEndDate, EndDate = Store.Z(s.ActivitySchedule.EndDate.Value) }
                : new { s.ActivitySchedule.ActivityScheduleId, s.ActivitySchedule.RepeatSettings, s.ActivitySchedule.EnableEndDate }
        };
    }

    // Routine: repeat setting, then (minutes after the start, minutes long, icon id, English title, Danish title).
    static readonly Dictionary<string, (int Repeat, (int At, int Minutes, string IconId, string En, string Da)[] Items)> Routines = new()
    {
        ["Morning"] = (1, new[]
        {
            (0, 10, "2c428cdb-d1fe-4f5c-a244-fb99241e5195", "Get up", "Stå op"),
            (10, 10, "68ee13e9-593a-433c-9fd5-913a3ddd8aa3", "Toilet", "Toilet"),
            (20, 15, "d7af0886-e553-4c1b-9a92-f92525252df5", "Get dressed", "Tag tøj på"),
            (35, 20, "37427b3c-a35a-443a-83fb-97aae5c75c08", "Breakfast", "Morgenmad"),
            (55, 5, "f8c6a622-8766-4290-b6a1-405fe241624c", "Brush teeth", "Børst tænder"),
        }),
        ["School"] = (2, new[]
        {
            (0, 195, "50fca013-06c8-43ae-9c57-2ba7d170d70c", "School", "Skole"),
            (195, 30, "148ef0ca-dd25-484d-81e8-d555d598f414", "Lunch", "Frokost"),
            (225, 120, "50fca013-06c8-43ae-9c57-2ba7d170d70c", "School", "Skole"),
            (375, 15, "1114fde5-b1e2-491e-a747-a2090bc38796", "Snack", "Mellemmåltid"),
            (390, 45, "98430e32-865b-4894-a437-78d6357d1ffd", "Homework", "Lektier"),
            (435, 10, "675f70d9-07ed-46d2-a345-381ef47a1cff", "Pack school bag", "Pak skoletasken"),
        }),
        ["Work"] = (2, new[]
        {
            (0, 210, "02a21080-e3b1-4427-a478-3b6ff80b947e", "Work", "Arbejde"),
            (210, 30, "148ef0ca-dd25-484d-81e8-d555d598f414", "Lunch", "Frokost"),
            (240, 210, "02a21080-e3b1-4427-a478-3b6ff80b947e", "Work", "Arbejde"),
            (480, 30, "a3a4761d-9b8c-4aac-be3a-50b7bc3dfa9b", "Shopping", "Handle ind"),
            (570, 60, "7d7739a1-5e70-449d-84c8-0d9bcfd52b72", "Dinner", "Aftensmad"),
        }),
    };

    public static List<Series> Premade(string routine, string profileId, string languageCode, DateTime startUtc)
    {
        if (routine == null || !Routines.TryGetValue(routine, out var r))
            return null;
        var settings = Store.D.Settings[profileId];
        return r.Items.Select(item => new Series
        {
            ActivityId = Store.NewId(), ProfileId = profileId, Description = "", IconId = item.IconId,
            Title = languageCode == "DA" ? item.Da : item.En,
            StartTime = startUtc.AddMinutes(item.At), EndTime = startUtc.AddMinutes(item.At + item.Minutes),
            NotifyBeforeEnd = settings.NotifyBeforeEnd, EnableNotifyBeforeEnd = settings.EnableNotifyBeforeEnd,
            EnableNotifyStart = settings.EnableNotifyStart, EnableNotifyHalfway = settings.EnableNotifyHalfway,
            EnableReminderBeforeStart = settings.EnableReminderBeforeStart, ReminderBeforeStart = settings.ReminderBeforeStart,
            VibrationStrength = settings.VibrationStrength, AllowEarlyStart = settings.AllowEarlyStart, AllowEarlyEnd = settings.AllowEarlyEnd,
            UseProgressbarCountdown = true,
            ActivitySchedule = new RepeatSchedule { ActivityScheduleId = Store.NewId(), RepeatSettings = r.Repeat }
        }).Select(s => { s.OriginalActivityId = s.ActivityId; return s; }).ToList();
    }
}
