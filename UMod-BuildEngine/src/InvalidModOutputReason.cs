/*
 * Why mod output settings are rejected: empty name or malformed version.
 */
using UMod.Shared;
using UnityEditor;

namespace UMod.BuildEngine
{
    public enum InvalidModOutputReason
    {
        None, EmptyName, VersionFormat
    }
}
