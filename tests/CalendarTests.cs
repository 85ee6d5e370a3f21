/*
 * Checks that the game calendar follows the sky's game time through a day, month and year change,
 * and that its week day wraps after seven daily updates.
 */
using Xunit;

namespace SiegeSong.Tests
{
    public class CalendarTests : SceneTest
    {
        [Fact]
        public void FollowsTheSkyClock()
        {
            Calendar calendar = Scene.Runtime.Calendar;
            // Arguments go minute, hour, day, year, as the sky's values read back below show: 58,
            // 23, 335, 5 gives year 5, day 335, 23:58.
            calendar.SetDateTime(58, 23, 335, 5);
            Assert.Equal(new[] { 5, 335, 23, 58 }, new[] { EnviroSky.instance.GameTime.Years, EnviroSky.instance.GameTime.Days, EnviroSky.instance.GameTime.Hours, EnviroSky.instance.GameTime.Minutes });
            Assert.Equal(new[] { 5, 335 }, new[] { calendar.Year, calendar.Day });

            // One wait step moves the clock one minute here, so 23:58 becomes 23:59.
            Scene.Wait(1);
            Assert.Equal(new[] { 23, 59, 0 }, new[] { calendar.Hour, calendar.Minute, calendar.WeekDay });

            // Midnight into day 336, a multiple of the 28 days of a month.
            Scene.Wait(1);
            Assert.Equal(new[] { 0, 336, 1, 1 }, new[] { calendar.Hour, calendar.Day, calendar.WeekDay, calendar.Month });

            // The sky's year has 336 days, so the next midnight starts a new year.
            Scene.Wait(24 * 60);
            // A full day of minutes later, the day runs past 336, so day and month start again and
            // the year goes up by one.
            Assert.Equal(new[] { 6, 1, 2, 0 }, new[] { calendar.Year, calendar.Day, calendar.WeekDay, calendar.Month });
        }

        [Fact]
        public void WeekDayWrapsAfterSevenDays()
        {
            Calendar calendar = Scene.Runtime.Calendar;
            // Six updates leave the week day at 6, so the seventh update takes it back to 0.
            for (int day = 1; day < 7; day++) {
                calendar.DailyUpdate();
            }
            Assert.Equal(6, calendar.WeekDay);
            calendar.DailyUpdate();
            Assert.Equal(0, calendar.WeekDay);
        }
    }
}
