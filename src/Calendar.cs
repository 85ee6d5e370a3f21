/*
 * Keeps the minute, hour, day, weekday, month and year in step with EnviroSky's game time. Update
 * copies the minute each frame and calls HourlyUpdate when the hour changes. An hour lower than
 * the stored one counts as a new day and runs DailyUpdate, which runs YearlyUpdate when the year
 * differs.
 */
using UnityEngine;

namespace SiegeSong {
    public class Calendar : MonoBehaviour {
        int daysInWeek = 7;
        int daysInMonth = 28;

        public int Minute;
        public int Hour;
        public int Day;
        public int WeekDay;

        public int Month;
        public int Year;

        /// <summary>
        /// Only hands the other calendar's time to EnviroSky; this calendar's Day and Year are not
        /// set here, unlike in the overload below.
        /// </summary>
        public void SetDateTime(Calendar newDateTime)
        {
            EnviroSky.instance.SetTime(newDateTime.Year, newDateTime.Day, newDateTime.Hour, newDateTime.Minute, 0);
        }

        public void SetDateTime(int minute, int hour, int day, int year)
        {
            EnviroSky.instance.SetTime(year, day, hour, minute, 0);
            Day = day;
            Year = year;
        }

        public void HourlyUpdate()
        {
            // An hour going back, e.g. stored 23 and game time 0, marks a new day.
            if (EnviroSky.instance.GameTime.Hours < Hour) {
                DailyUpdate();
            }
            Hour = EnviroSky.instance.GameTime.Hours;
        }

        public void DailyUpdate()
        {
            Day = EnviroSky.instance.GameTime.Days;
            // WeekDay cycles from 0 up to daysInWeek - 1 and then back to 0.
            if (WeekDay < daysInWeek - 1) {
                WeekDay++;
            }
            else {
                WeekDay = 0;
            }
            // Month advances when the day is a multiple of 28: days 28 and 56 each add one, and so
            // does day 0.
            if (Day % daysInMonth == 0) {
                Month++;
            }
            if (Year != EnviroSky.instance.GameTime.Years) {
                YearlyUpdate();
            }
        }

        public void YearlyUpdate() {
            Month = 0;
            Year = EnviroSky.instance.GameTime.Years;
            
        }

        void Start()
        {
        }

        void Update()
        {
            Minute = EnviroSky.instance.GameTime.Minutes;
            if (EnviroSky.instance.GameTime.Hours != Hour) {
                HourlyUpdate();
            }
        }
    }
}
