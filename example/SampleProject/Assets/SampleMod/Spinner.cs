using UMod;
using UnityEngine;

/// <summary>
/// A sample mod script: it uses the mod interface to report that the mod was loaded.
/// </summary>
public class Spinner : ModScriptBehaviour
{
    public float degreesPerSecond = 90f;
    public string message = "Spinner loaded";

    public override void OnModLoaded()
    {
        Debug.Log(message + " at " + degreesPerSecond + " degrees per second");
    }
}
