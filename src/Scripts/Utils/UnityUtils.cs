/*
 * Parses Application.version as a System.Version; Version.Parse throws on non-numeric formats.
 */
using System;
using UnityEngine;

public static class UnityUtils
{
    public static Version GetAppVersion()
    {
        return Version.Parse(Application.version);
    }
}
