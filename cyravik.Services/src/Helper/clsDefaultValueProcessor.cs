/*
 * Turns a default-value string for web client inputs into a concrete value by passing it to
 * ConditionHelper's evaluator with a table of named values. Plain text is wrapped in quotes so it
 * evaluates as a string literal; a leading "=" marks an expression; a leading "@" is passed on as
 * is. Date, calendar-week and user names are stored under German, English and French keys,
 * refreshed on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Globalization;

namespace cyravik.Services.Helper
{
    public class clsDefaultValueProcessor
    {
        /// <summary>
        /// Reused across calls; each call overwrites the date and user entries before evaluating.
        /// </summary>
        private Dictionary<string, object> _dictValues = new Dictionary<string, object>();
        private Usersessions _activeUserSession = null;


        /// <summary>
        /// A null session is allowed; the USER, USERNAME and USERID values are then not set.
        /// </summary>
        public clsDefaultValueProcessor(Usersessions activeUserSession)
        {
            _activeUserSession = activeUserSession;
        }

        /// <summary>
        /// Processes a given default value and returns an actual value
        /// </summary>
        /// <param name="defaultValue">Default value string for user inputs in web client</param>
        /// <returns>An actual value which represents a default value and which can be used directly</returns>
        public Object ProcessDefaultValue(string defaultValue)
        {
            bool isExpression = false;

            //return null if default value is null or empty
            if (string.IsNullOrEmpty(defaultValue))
                return null;


            // values starting with "@" are evaluated unchanged
            if (defaultValue.StartsWith("@"))
            {
            }
            else
            {
                // Text with no "=", "#" or quote, e.g. abc, becomes 'abc'; a value with only a
                // leading or trailing quote is passed unchanged.
                if (!defaultValue.StartsWith("=") && defaultValue.IndexOf("#") < 0 && !defaultValue.StartsWith("'") && !defaultValue.EndsWith("'"))
                {
                    defaultValue = $"'{defaultValue}'";
                }
                else
                {
                    if (defaultValue.StartsWith("="))
                    {
                        // Macro replacement below is enabled only for these two evaluator
                        // settings; the "=" is stripped either way.
                        isExpression = StaticObjects.CurrentSettings.CurrentBaseSettings.SelectedExpressionEvaluator == AdminContract.Common.dvConditionEvaluator.DynamicExpressoEvaluator || StaticObjects.CurrentSettings.CurrentBaseSettings.SelectedExpressionEvaluator == AdminContract.Common.dvConditionEvaluator.InternalEvaluator;
                        defaultValue = defaultValue.Substring(1);
                    }
                }
            }

            // current datetime
            DateTime actDateTime = DateTime.Now;
            _dictValues["JETZT"] = actDateTime;
            _dictValues["NOW"] = actDateTime;
            _dictValues["MAINTENANT"] = actDateTime;

            // today
            DateTime actToday = DateTime.Today;
            _dictValues["HEUTE"] = actToday;
            _dictValues["TODAY"] = actToday;
            _dictValues["AUJOURDHUI"] = actToday;

            // yesterday
            DateTime yesterday = actToday.AddDays(-1);
            _dictValues["GESTERN"] = yesterday;
            _dictValues["YESTERDAY"] = yesterday;
            _dictValues["HIER"] = yesterday;

            // tommorow
            DateTime tommorow = actToday.AddDays(1);
            _dictValues["MORGEN"] = tommorow;
            _dictValues["TOMORROW"] = tommorow;
            _dictValues["DEMAIN"] = tommorow;

            // week of year
            var cal = CultureInfo.CurrentCulture.Calendar;
            // Monday-based weeks whose first week has at least four days, so early January can
            // belong to week 52 or 53.
            var calWeek = cal.GetWeekOfYear(actToday, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            _dictValues["KALENDERWOCHE"] = calWeek;
            _dictValues["CALENDARWEEK"] = calWeek;
            _dictValues["SEMAINE"] = calWeek;

            // beginning of year
            var beginningOfYear = DateTime.Today.AddDays(-DateTime.Today.DayOfYear + 1);
            _dictValues["JAHRESANFANG"] = beginningOfYear;
            _dictValues["BEGINNINGOFYEAR"] = beginningOfYear;
            _dictValues["DEBUTANNEE"] = beginningOfYear;

            // end of year
            var endOfYear = beginningOfYear.AddYears(1).AddDays(-1);
            _dictValues["JAHRESENDE"] = endOfYear;
            _dictValues["ENDOFYEAR"] = endOfYear;
            _dictValues["FINANNEE"] = endOfYear;

            // values from current session
            if (_activeUserSession != null)
            {
                _dictValues["USER"] = _activeUserSession.Userloginname;
                _dictValues["USERNAME"] = _activeUserSession.Userloginname;
                _dictValues["USERID"] = _activeUserSession.User.ToString();
            }

            // Only for expressions: "#today" becomes "TODAY"; matching ignores case, so the
            // evaluator sees the key as a variable name. A "#" value without a leading "=" keeps
            // its "#".
            if (isExpression)
            {
                //replace macros #macro name with direct value name
                foreach (string key in _dictValues.Keys)
                {
                    defaultValue = clsHelper.Replace(defaultValue, "#" + key, key, StringComparison.InvariantCultureIgnoreCase);
                }
            }


            //Parse the default value
            object result = null;
            try
            {
                // The dictionary supplies the variable values the evaluator can reference by key
                // name.
                result = ConditionHelper.ConditionEvaluator.Eval<object>(null, defaultValue, _dictValues);
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
