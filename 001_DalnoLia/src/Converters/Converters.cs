using System;
using Xamarin.Forms;
using System.Globalization;
using DalnoLia.Models;
using DalnoLia.Helpers;
using Xamarin.Forms.Internals;

namespace DalnoLia.Converters
{
    /// <summary>
    /// Convert match date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class PastMatchesMonthsVisibility : IValueConverter
    {
        /// <summary>
        /// The last key seen is shared by every instance and every list using this converter, so
        /// one list's rows affect the next list's headers unless it is reset to "" before
        /// rebinding. The header logic assumes rows are bound in display order.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;
                // Drops the first three characters so only the rest of the date string is
                // compared. A value shorter than three characters throws, and the catch resets the
                // state.
                val = val.Substring(3);

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                // Any failure, including a null value, clears the state, so the next row counts as
                // the first group and shows a header.
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert match date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class FutureMatchesMonthsVisibility : IValueConverter
    {
        /// <summary>
        /// Shared across all instances, as in the past-matches converter. It must be reset to ""
        /// before the list is rebound, or the first header can be hidden.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;
                // This version drops two characters, not three, so the two converters expect
                // differently shaped date strings.
                val = val.Substring(2);

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert match date to string, that contains the month number and the year
    /// </summary>
    public class DateTimeToMonthAndYear : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Cast value to datetime
                DateTime dateTime = DateTime.ParseExact(value as string, "yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture);
                // The month name comes from the current thread culture, because no culture is
                // passed. For example, "2021.03.14 18:00" gives "March 2021" under English. Any
                // value that fails to parse gives "".
                return dateTime.ToString("MMMM yyyy");
            }
            catch
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert match date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class MatchesMonthsVisibilityPlayer : IValueConverter
    {
        /// <summary>
        /// Static state shared by every list bound through this converter. Reset it to "" before
        /// rebinding.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;
                val = val.Substring(2);

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert match date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class MatchesMonthsVisibilityLeagueResults : IValueConverter
    {
        /// <summary>
        /// This converter compares the whole bound string without trimming it, so the bound value
        /// must already be the group key. A null value becomes the stored key, and since null is
        /// not "", the next row compares against null.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert match date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class MatchesMonthsVisibilityLeagueMatches : IValueConverter
    {
        /// <summary>
        /// Compares the whole string, the same way as the league-results converter. The static
        /// state has the same reset rule.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class OpenTeamMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                TeamMatchFirebase teamMatch = value as TeamMatchFirebase;

                // Only guests (ID "None") and fans are restricted. They may open a match only once
                // both goal counts are set; -1 marks a missing score. Everyone else may always
                // open it.
                if (User.ID == "None" || User.fanFirebase != null)
                {
                    if (teamMatch.GuestGoals == -1 || teamMatch.HostGoals == -1)
                    {
                        return false;
                    }
                    return true;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ScoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly one of the two arguments is non-null, and it tells ConvertScore which match
            // type it got.
            if (value is TeamMatchFirebase)
            {
                return HelpFunctions.ConvertScore(value as TeamMatchFirebase, null);
            }
            if (value is MatchFirebase)
            {
                return HelpFunctions.ConvertScore(null, value as MatchFirebase);
            }
            else
            {
                // Any other value, including null, shows "V".
                return "V";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class PositionGroupVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Static state shared by all lists. A header is shown when the position changes from the
        /// previous row.
        /// </summary>
        public static string previousPosition = "";
        public static string id = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                PlayerFirebase player = value as PlayerFirebase;
                // Matching the stored ID lets a re-evaluation of the same row, for example when it
                // is recycled or redrawn, keep its header. Without it the row would compare
                // against itself and hide the header.
                if (player.Position != previousPosition || player.ID == id)
                {
                    id = player.ID;
                    previousPosition = player.Position;
                    return true;
                }
                else
                {
                    id = player.ID;
                    previousPosition = player.Position;
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Gives Polish group titles. Any position not listed, including null, falls under "Trenerzy".
    /// A null player gives "".
    /// </summary>
    public class PositionGroupAliasConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                PlayerFirebase player = value as PlayerFirebase;
                if (player.Position == "Goalkeeper")
                {
                    return "Bramkarze";
                }
                if (player.Position == "Defender")
                {
                    return "Obrońcy";
                }
                if (player.Position == "Midfielder")
                {
                    return "Pomocnicy";
                }
                if (player.Position == "Attacker")
                {
                    return "Napastnicy";
                }
                if (player.Position == "Not defined")
                {
                    return "Brak pozycji";
                }

                return "Trenerzy";
            }
            catch
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class PositionGroupVisibilityConverterAlphabet : IValueConverter
    {
        public static char previousLetter = ' ';
        public static string id = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                PlayerFirebase player = value as PlayerFirebase;
                if (previousLetter == '\u00A7') return false;
                // Groups by the first character of Name1, and the comparison is case-sensitive. An
                // empty or null Name1 throws, and the row gets no header. Unlike the month
                // converters, the catch does not reset the state.
                if (player.Name1[0] != previousLetter || player.ID == id)
                {
                    id = player.ID;
                    previousLetter = player.Name1[0];
                    return true;
                }
                else
                {
                    id = player.ID;
                    previousLetter = player.Name1[0];
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class SelectedPlayerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
               // Any non-empty string selects the bold font resource key. A non-string value makes
               // the cast throw and falls back to the regular font.
               if(((string)value) != "")
                {
                    return "MainFontBold";
                }
                return "MainFont";
            }
            catch
            {
                return "MainFont";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class SelectedPlayerNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Expects values[0] to be the name and values[1] to be the position. Fewer than
                // two values throws and gives "".
                string position = values[1] as string;
                string sel = values[0] as string;
                if(position == "Squad")
                {
                    return sel + " - Skład";
                }
                if(position == "Bench")
                {
                    return sel + " - Ławka";
                }
                return sel;
            }
            catch
            {
                return "";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class PresenceListVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Admins see every row. Other users see only their own row, and a null player
                // hides it.
                if(User.IsAdmin)
                {
                    return true;
                }
                PlayerFirebase player = value as PlayerFirebase;
                return player.ID == User.ID;
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Convert trainings date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class FutureTrainingsDateVisibility : IValueConverter
    {
        /// <summary>
        /// Compares the whole bound string. The static state is shared by every list and must be
        /// reset to "" before rebinding.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;

                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }

                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Convert trainings date in string to boolean. It indicates if new group with name contains inside converter parameter should be displayed
    /// </summary>
    public class PastTrainingsDateVisibility : IValueConverter
    {
        /// <summary>
        /// Same rules as the future-trainings converter. It keeps its own separate static state, so
        /// the two lists do not interfere.
        /// </summary>
        public static string previousMonth = "";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Get match data in correct format
                string val = value as string;
                // Check if it is the first group. It will be always visible
                if (previousMonth == "")
                {
                    previousMonth = val;
                    return true;
                }
                if (previousMonth != val)
                {
                    // Check if previous conveted date is different - if it different value is diffent than the previous one - previous value is saved and group should be visible
                    previousMonth = val;
                    return true;
                }
                // If value is the same - the group header should be unvisible
                previousMonth = val;
                return false;
            }
            catch
            {
                previousMonth = "";
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
