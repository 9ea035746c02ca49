/*
 * Build number that VersionChecker compares against the server and VersionText displays.
 */
using UnityEngine;


public static class VersionBuild {
    public static int build = 301;
}
