// Stand-in for the EnviroSky sky asset, which is not rebuilt here: only the clock that the
// Calendar mirrors, written from the game's calls. Nothing is drawn.
using UnityEngine;

public class EnviroSky : MonoBehaviour
{
    public static EnviroSky instance;
    public SkyTime GameTime = new SkyTime();
    public int DaysInYear = 336;

    public EnviroSky()
    {
        instance = this;
    }

    public void SetTime(int year, int dayOfYear, int hour, int minute, int seconds)
    {
        GameTime.Years = year;
        GameTime.Days = dayOfYear;
        GameTime.Hours = hour;
        GameTime.Minutes = minute;
    }

    /// <summary>One in-game minute a frame.</summary>
    void Update()
    {
        if (++GameTime.Minutes < 60) {
            return;
        }
        GameTime.Minutes = 0;
        if (++GameTime.Hours < 24) {
            return;
        }
        GameTime.Hours = 0;
        if (++GameTime.Days <= DaysInYear) {
            return;
        }
        GameTime.Days = 1;
        GameTime.Years++;
    }
}

public class SkyTime
{
    public int Years, Days, Hours, Minutes;
}
