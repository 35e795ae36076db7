/*
 * Holds a serializable three-part version number and formats it for display.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

[Serializable]
public class AppVersion
{
    public AppVersion(int major, int minor, int build)
    {
        Major = major;
        Minor = minor;
        Build = build;
    }

    public int Major;
    public int Minor;
    public int Build;

    public override string ToString()
    {
        // Minor is padded to two digits: 1, 5, 42 gives "1.05 (42)".
        return string.Format("{0}.{1:00} ({2})", Major, Minor, Build);
    }
}
