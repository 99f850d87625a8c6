/*
 * Gives the time elapsed since the Unix epoch on the UTC clock.
 */
using System;

public static class GameTime
{
    private static readonly DateTime _unixTS = new DateTime(1970,1,1, 0, 0, 0);
    public static TimeSpan GetUnixTime()
    {
        return DateTime.UtcNow - _unixTS;
    }
}
