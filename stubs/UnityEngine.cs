// A plain stand-in for the Unity engine.
using HarmonyLib;

namespace UnityEngine;

public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

public class Object
{
    public static implicit operator bool(Object? instance) => instance is not null;
}

public class MonoBehaviour : Object
{
    // Calls the method whatever its access, as the engine calls Awake and Update.
    public void SendMessage(string methodName) => AccessTools.Method(GetType(), methodName).Invoke(this, null);
}

public static class Application
{
    public static bool isFocused = true;
}

public static class Input
{
    private static HashSet<KeyCode> keysHeld = [];
    private static HashSet<KeyCode> keysHeldBefore = [];

    // The host sets the keys held in the next frame.
    public static void SetKeysHeld(IEnumerable<KeyCode> keys) => (keysHeldBefore, keysHeld) = (keysHeld, [.. keys]);

    public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    public static bool GetKeyDown(KeyCode key) => GetKey(key) && !keysHeldBefore.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !GetKey(key) && keysHeldBefore.Contains(key);
}
