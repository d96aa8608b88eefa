/*
 * Reads, checks, normalizes and rearranges timetables held as lists of TimeTableRow whose times
 * are "HH:mm" strings. Rows come from a single-line whistleboard file, CSV lines or a list of
 * destinations; ValidateTimetable and CorrectTimetable then check and reformat the times.
 * RecalculateTimeTable shifts a run to a new start time, ReverseWorkingTimetable mirrors it for
 * the way back, and AddRetourTimetable chains the two into an out-and-back service. These three
 * build new lists from CloneTimeTable copies, while CorrectTimetable and ClearScoringsOnTimeTable
 * change the given rows in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThirdRailsCore.Classes;

namespace ThirdRailsCore.Helpers
{
    public static class TimetableHelper
    {

        /// <summary>
        /// A lone "-" marks an empty cell in the whistleboard text.
        /// </summary>
        private static string GetValidCellValue(string value)
        {
            return value == "-" ? "" : value;
        }

        /// <summary>
        /// A missing file or an empty first line gives an empty list.
        /// </summary>
        public static List<TimeTableRow> GetTimetableRowsFromWhistleboad(string filename)
        {
            List<TimeTableRow> rows = new List<TimeTableRow>();

            if (File.Exists(filename))
            {
                // Only the first line is read, because all records sit on it, separated by '|'.
                string line = File.ReadAllLines(filename).FirstOrDefault();

                if (!string.IsNullOrEmpty(line))
                {
                    List<string> lines = line.Split('|').ToList();

                    foreach (string singleLine in lines)
                    {
                        // Quotes are dropped, and fields are split on the two characters backslash
                        // and n as written in the text, not on a newline character.
                        List<string> cols = singleLine.Replace("\"", "").Split(new string[] { "\\n" }, StringSplitOptions.None).ToList();

                        // Records without exactly five fields are skipped silently; the fifth
                        // field is read but not used.
                        if (cols.Count == 5)
                        {
                            TimeTableRow row = new TimeTableRow();

                            row.Destination = GetValidCellValue( cols[0] );
                            row.Arrival = GetValidCellValue( cols[1] );
                            row.Departure = GetValidCellValue( cols[2] );
                            row.Platform = GetValidCellValue( cols[3] );

                            rows.Add(row);
                        }
                    }

                }
            }

            return rows;
        }

        /// <summary>
        /// Accepts only zero-padded "HH:mm", so "7:05" or "07:5" fail; the round trip through HH:mm
        /// formatting also rejects out-of-range values such as "25:00".
        /// </summary>
        static bool ValidateTime(string time)
        {
            bool result = (time.Length == 5 && time.Contains(":") && time[2] == ':');

            if (result)
            {
                // Only ArgumentOutOfRangeException is turned into false; any other exception from
                // the parse reaches the caller.
                try
                {
                    result = (CommonUtils.GetDateTimeFromTime(time).ToString("HH:mm") == time);
                }
                catch (ArgumentOutOfRangeException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// An empty arrival is allowed only on the first row and an empty departure only on the
        /// last; every other time must pass ValidateTime. A(—, 08:00), B(08:10, 08:12), C(08:30, —)
        /// passes, while an empty departure at B fails. An empty list returns true, and a single
        /// row may leave both cells empty.
        /// </summary>
        public static bool ValidateTimetable(List<TimeTableRow> timetable)
        {
            bool result = true;


            foreach (TimeTableRow row in timetable)
            {
                string arrival = row.Arrival;
                string departure = row.Departure;

                if (!string.IsNullOrEmpty(arrival))
                {
                    result = ValidateTime(arrival);
                }
                else
                {
                    result = (row == timetable.First());
                }

                if (result)
                {
                    if (!string.IsNullOrEmpty(departure))
                    {
                        result = ValidateTime(departure);
                    }
                    else
                    {
                        result = (row == timetable.Last());
                    }
                }

                // result is overwritten for each row, so this break is what keeps a failure from
                // being lost.
                if (!result)
                {
                    break;
                }
            }



            return result;
        }

        /// <summary>
        /// Null or empty input is returned unchanged; any other value is reparsed and written as
        /// "HH:mm".
        /// </summary>
        public static string GetCorrectTime(string time)
        {
            if (string.IsNullOrEmpty(time))
            {
                return time;
            }

            string result = CommonUtils.GetFormattedTime(time);

            string[] segments = time.Split(':');

            // A value with seconds such as "08:15:30" is cut to "08:15" from the raw input,
            // replacing what GetFormattedTime returned.
            if (segments.Length >= 3)
            {
                result = segments[0] + ":" + segments[1];
            }

            result = CommonUtils.GetDateTimeFromTime(result).ToString("HH:mm");

            return result;
        }

        public static void CorrectTimetable(List<TimeTableRow> timetable)
        {
            foreach (TimeTableRow row in timetable)
            {
                row.Arrival = GetCorrectTime(row.Arrival);
                row.Departure = GetCorrectTime(row.Departure);
            }

        }

        public static List<TimeTableRow> CloneTimeTable(List<TimeTableRow> list)
        {
            List<TimeTableRow> result = new List<TimeTableRow>();

            list.ForEach(n => result.Add(n.Clone()));

            return result;
        }

        /// <summary>
        /// Shifts every filled time by the gap between the first row's departure and the new start.
        /// A first departure of 08:00 and a new start of 09:15 give a shift of 1:15, so an arrival
        /// of 08:40 becomes 09:55. Output keeps only "HH:mm", so whole days in the shift vanish and
        /// 23:30 plus 1:00 becomes 00:30.
        /// </summary>
        public static List<TimeTableRow> RecalculateTimeTable(List<TimeTableRow> timeTable, DateTime newDepartingTime)
        {
            // The first row must have a departure, since it anchors the shift.
            DateTime firstDepartureTime = CommonUtils.GetDateTimeFromTime(timeTable.First().Departure);


            TimeSpan shiftSpan = (newDepartingTime - firstDepartureTime);


            List<TimeTableRow> result = CloneTimeTable(timeTable);

            // Empty cells stay empty; the first departure is set after the loop.
            foreach (TimeTableRow row in result)
            {
                if (!string.IsNullOrEmpty(row.Arrival))
                {
                    row.Arrival = CommonUtils.GetDateTimeFromTime(row.Arrival).Add(shiftSpan).ToString("HH:mm");
                }

                if (!string.IsNullOrEmpty(row.Departure))
                {
                    row.Departure = CommonUtils.GetDateTimeFromTime(row.Departure).Add(shiftSpan).ToString("HH:mm");
                }

            }

            result.First().Departure = newDepartingTime.ToString("HH:mm");

            return result;
        }

        /// <summary>
        /// Appends the return run to a copy of the outbound run. The outbound terminus and the
        /// return's first row are the same stop, so they merge into one row: the outbound arrival
        /// plus retourDepartingTime as departure. An outbound A, B, C thus becomes A, B, C, B, A,
        /// giving 2n-1 rows from n.
        /// </summary>
        public static List<TimeTableRow> AddRetourTimetable(List<TimeTableRow> timeTable, DateTime retourDepartingTime)
        {
            List<TimeTableRow> result = CloneTimeTable(timeTable);

            List<TimeTableRow> retourTimeTable = ReverseWorkingTimetable(timeTable);

            retourTimeTable = RecalculateTimeTable(retourTimeTable, retourDepartingTime);

            result.Last().Departure = retourTimeTable.First().Departure;

            foreach (TimeTableRow row in retourTimeTable.Skip(1))
            {
                result.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Builds the way back by mirroring times around the arrival at the terminus: a stop left d
        /// minutes before that arrival is reached d minutes after it, and each stop keeps its
        /// dwell. A dep 08:00, B 08:20/08:22, C arr 08:40 gives C dep 08:40, B 08:58/09:00, A arr
        /// 09:20.
        /// </summary>
        public static List<TimeTableRow> ReverseWorkingTimetable(List<TimeTableRow> timeTable)
        {
            List<TimeTableRow> result = new List<TimeTableRow>();

            List<TimeTableRow> working = CloneTimeTable(timeTable);

            working.Reverse();

            // The old terminus opens the way back, departing at its old arrival time with no
            // arrival.
            result.Add(new TimeTableRow { Departure = working.First().Arrival, Arrival = "", Destination = working.First().Destination, Platform = working.First().Platform });

            DateTime previousDepartureTimeOriginal = CommonUtils.GetDateTimeFromTime(result.First().Departure);

            // Neither anchor changes inside the loop, so every stop is mirrored around the same
            // terminus time.
            DateTime previousOriginalTime = previousDepartureTimeOriginal;

            foreach (TimeTableRow row in working.Skip(1))
            {
                TimeTableRow newRow = new TimeTableRow();
                newRow.Destination = row.Destination;
                newRow.Platform = row.Platform;

                // The old origin has no arrival, so its departure serves as the time it is
                // reached. A stop with no departure is treated as having no dwell.
                DateTime actualArrivalTime = (row == working.Last()) ? (CommonUtils.GetDateTimeFromTime(row.Departure)) : CommonUtils.GetDateTimeFromTime(row.Arrival);
                DateTime actualDepartureTime = (!string.IsNullOrEmpty(row.Departure)) ? CommonUtils.GetDateTimeFromTime(row.Departure) : actualArrivalTime;

                TimeSpan shiftPreviousTime = previousOriginalTime - actualDepartureTime;
                TimeSpan shiftCurrentTime = actualDepartureTime - actualArrivalTime;

                DateTime actualNewArrivalTime = previousDepartureTimeOriginal + shiftPreviousTime;
                DateTime actualNewDepartureTime = actualNewArrivalTime + shiftCurrentTime;

                newRow.Arrival = actualNewArrivalTime.ToString("HH:mm");

                // The old origin ends the way back and so gets no departure.
                if (row != working.Last())
                {
                    newRow.Departure = actualNewDepartureTime.ToString("HH:mm");
                }
                else
                {
                    newRow.Departure = "";
                }

                result.Add(newRow);
            }
            return result;
        }

        /// <summary>
        /// Copies Action, Destination, Arrival, Departure and Platform field by field into new
        /// rows. Anything else on TimeTableRow stays at the new row's defaults, whereas
        /// CloneTimeTable relies on the row's own Clone.
        /// </summary>
        public static List<TimeTableRow> GetTimetableCopy(List<TimeTableRow> sourceTimetableRow)
        {
            List<TimeTableRow> result = new List<TimeTableRow>();

            foreach (TimeTableRow row in sourceTimetableRow)
            {
                TimeTableRow rowCopy = new TimeTableRow();
                rowCopy.Action = row.Action;
                rowCopy.Destination = row.Destination;
                rowCopy.Arrival = row.Arrival;
                rowCopy.Departure = row.Departure;
                rowCopy.Platform = row.Platform;

                result.Add(rowCopy);
            }
            return result;
        }

        /// <summary>
        /// Every line becomes a row, with no header skipping and no quote handling. A separator
        /// inside a field splits it, and a blank line yields a row with an empty destination.
        /// Missing columns leave their properties at the row's defaults, and times are not
        /// validated here.
        /// </summary>
        public static List<TimeTableRow> ImportFromCSV(string fileName, char separator)
        {
            List<TimeTableRow> result = new List<TimeTableRow>();
            using (StreamReader sr = new StreamReader(fileName))
            {
                while (!sr.EndOfStream)
                {
                    string[] cols = sr.ReadLine().Split(separator);

                    int colCount = cols.Length;

                    TimeTableRow row = new TimeTableRow();

                    if (colCount > 0)
                    {
                        row.Destination = cols[0]?.Trim();
                    }

                    if (colCount > 1)
                    {
                        row.Arrival = cols[1]?.Trim();
                    }

                    if (colCount > 2)
                    {
                        row.Departure = cols[2]?.Trim();
                    }

                    if (colCount > 3)
                    {
                        row.Platform = cols[3]?.Trim();
                    }

                    result.Add(row);
                }
            }
            return result;
        }

        public static void ClearScoringsOnTimeTable(List<TimeTableRow> timeTableRows)
        {
            foreach (TimeTableRow timeTableRow in timeTableRows)
            {
                timeTableRow.ClearScoring();
            }
        }

        /// <summary>
        /// Blank entries are skipped. A '#' splits off the platform at its last occurrence, so
        /// "Main#2" gives destination "Main" and platform "2", and "A#B#3" gives "A#B" and "3".
        /// Without a '#', the entry is used untrimmed with a null platform.
        /// </summary>
        public static List<TimeTableRow> CreateEmptyTimetable(List<string> destinations)
        {
            List<TimeTableRow> rows = new List<TimeTableRow>();

            foreach (string item in destinations)
            {
                if (string.IsNullOrWhiteSpace(item)) continue;

                string destination = item;
                string platform = null;

                int separator = item.LastIndexOf('#');

                if (separator >= 0)
                {
                    destination = item.Substring(0, separator).Trim();
                    platform = item.Substring(separator + 1).Trim();
                }

                rows.Add(TimeTableRow.CreateEmptyRow(destination, platform));
            }

            return rows;
        }

        /// <summary>
        /// True for an empty list, since All holds when there are no rows.
        /// </summary>
        public static bool IsEmptyTimetable( List<TimeTableRow> timetableRows )
        {
            return timetableRows.All( n => string.IsNullOrEmpty(n.Departure) && string.IsNullOrEmpty(n.Arrival) );            
        }

        /// <summary>
        /// Berechnet die Gesamtfahrzeit anhand der Abfahrtszeit der ersten Zeile und der Ankunftszeit der letzten Zeile.
        /// Gibt null zurück, wenn keine gültigen Zeiten vorhanden sind.
        /// </summary>
        public static TimeSpan?  GetTotalDuration(List<TimeTableRow> rows)
        {
            if (rows == null || rows.Count == 0)
                return null;

            TimeTableRow rowStartTime = rows.FirstOrDefault();
            TimeTableRow rowEndTime = rows.LastOrDefault();

            // Returns null when the first departure or the last arrival is missing, when parsing
            // fails, or when the result is negative, as it is for a run that passes midnight.
            if (rowStartTime == null || rowEndTime == null || string.IsNullOrWhiteSpace(rowStartTime.Departure) || string.IsNullOrWhiteSpace(rowEndTime.Arrival))
                return null;

            try
            {
                DateTime startTime = CommonUtils.GetDateTimeFromTime(CommonUtils.GetFormattedTime(rowStartTime.Departure));
                // A first departure of 08:00 and a last arrival of 09:35 give 1:35; an exception
                // from either parse ends in the catch as null.
                TimeSpan duration = CommonUtils.GetDateTimeFromTime(CommonUtils.GetFormattedTime(rowEndTime.Arrival)) - startTime;

                if (duration < TimeSpan.Zero)
                    return null;

                return duration;
            }
            catch
            {
                return null;
            }
        }
    }
}
