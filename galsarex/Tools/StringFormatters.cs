/*
 * Formats a date as the day, the first three letters of the localized month name in lower case,
 * and the year, joined by ". ".
 */
using System;
using AppResource = galsarex.translation.AppResource;

namespace galsarex.Tools
{
    class StringFormatters
    {
        public static string DateToString(DateTime date) {
            string text = date.Day + ". ";
            // Exactly one month branch matches; Substring(0, 3) throws ArgumentOutOfRangeException
            // if a localized month name is shorter than three characters, and ToLower uses the
            // current culture.
            if (date.Month == 1) { text += AppResource.General_Month_January.Substring(0, 3).ToLower(); }
            if (date.Month == 2) { text += AppResource.General_Month_February.Substring(0, 3).ToLower(); }
            if (date.Month == 3) { text += AppResource.General_Month_March.Substring(0, 3).ToLower(); }
            if (date.Month == 4) { text += AppResource.General_Month_April.Substring(0, 3).ToLower(); }
            if (date.Month == 5) { text += AppResource.General_Month_May.Substring(0, 3).ToLower(); }
            if (date.Month == 6) { text += AppResource.General_Month_June.Substring(0, 3).ToLower(); }
            if (date.Month == 7) { text += AppResource.General_Month_July.Substring(0, 3).ToLower(); }
            if (date.Month == 8) { text += AppResource.General_Month_August.Substring(0, 3).ToLower(); }
            if (date.Month == 9) { text += AppResource.General_Month_September.Substring(0, 3).ToLower(); }
            if (date.Month == 10) { text += AppResource.General_Month_October.Substring(0, 3).ToLower(); }
            if (date.Month == 11) { text += AppResource.General_Month_November.Substring(0, 3).ToLower(); }
            if (date.Month == 12) { text += AppResource.General_Month_December.Substring(0, 3).ToLower(); }
            // Day 5 of month 3 thus yields "5. ", then the lowered first three letters of the
            // March resource, then ". " and the year; the day has no leading zero.
            text += ". " + date.Year;
            return text;
        }
    }
}
