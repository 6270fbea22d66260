/*
 * Lets the local player open the backpack wheel with a configurable key, either for the backpack
 * they wear or for one worn by a player they carry. Awake binds two key settings and installs an
 * IL hook on BackpackWheel.Update. Each frame, Update sets the static flags that the hooked code
 * reads. While isAccessingBackpack is true, the wheel's Update skips its opening instructions. The
 * wheel is opened on key press and the flags are cleared on release.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace EasyBackpack;

[BepInPlugin("priveria.easybackpack", "EasyBackpack", "1.1.1")]
internal sealed class Entry : BaseUnityPlugin
{
    private const string MOD_NAME = nameof(EasyBackpack);
    private static readonly ManualLogSource logger = BepInEx.Logging.Logger.CreateLogSource(MOD_NAME);

    private static ConfigEntry<KeyCode> backpackKey = null!;
    private static ConfigEntry<KeyCode> alternativeBackpackKey = null!;

    /// <summary>
    /// Read by the injected IL; true while this mod holds the wheel open.
    /// </summary>
    private static bool isAccessingBackpack;
    private static bool isAccessingCarriedPlayersBackpack;

    private static void BackpackWheelILHook(ILContext il)
    {
        ILCursor cursor = new(il);
        // Inserted at the very start of the method, so the flag is tested before any original
        // instruction runs.
        cursor.Emit<Entry>(OpCodes.Ldsfld, nameof(isAccessingBackpack));

        ILLabel originalCode = cursor.DefineLabel();
        cursor.Emit(OpCodes.Brtrue_S, originalCode);

        // Index-- puts the jump target on the instruction just before the first ldflda of the
        // backpack field, so a true flag resumes there and skips everything above it.
        cursor.GotoNext(static instruction => instruction.MatchLdflda<BackpackWheel>("backpack"));
        cursor.Index--;
        cursor.MarkLabel(originalCode);
    }

    private void Awake()
    {
        logger.LogInfo("Creating config entries");
        backpackKey = Config.Bind("Keybinds", "Backpack Key", KeyCode.B, new ConfigDescription("The key you want to use to access the backpack while it's on your back"));
        // KeyCode.None as the default leaves the alternative key unset.
        alternativeBackpackKey = Config.Bind("Keybinds", "Alternative Backpack Key", KeyCode.None, new ConfigDescription("An optional alternative key for accessing the backpack while it's on your back"));

        logger.LogInfo($"Hooking {nameof(BackpackWheel)}.{nameof(BackpackWheel.Update)}");
        _ = new ILHook(AccessTools.Method(typeof(BackpackWheel), nameof(BackpackWheel.Update)), BackpackWheelILHook);
    }

    private void Update()
    {
        Character localCharacter = Character.localCharacter;
        // Losing focus or the local character drops the flag so the wheel's skipped code runs again.
        if (!Application.isFocused || !localCharacter)
        {
            isAccessingBackpack = false;
            return;
        }

        // While a carried player's backpack is open, only losing the carried player ends access,
        // and the passed-out, dead and held-backpack checks are skipped.
        if (isAccessingCarriedPlayersBackpack)
        {
            if (!localCharacter.data.carriedPlayer)
            {
                isAccessingCarriedPlayersBackpack = isAccessingBackpack = false;
                return;
            }
        }
        else if (localCharacter.data.passedOut || localCharacter.data.dead || localCharacter.data.currentItem is Backpack)
        {
            isAccessingBackpack = false;
            return;
        }

        // Release is checked before press, so the wheel stays open only while a key is held.
        if (Input.GetKeyUp(backpackKey.Value) || Input.GetKeyUp(alternativeBackpackKey.Value))
        {
            isAccessingCarriedPlayersBackpack = isAccessingBackpack = false;
            return;
        }

        if (!Input.GetKeyDown(backpackKey.Value) && !Input.GetKeyDown(alternativeBackpackKey.Value)) return;

        // The player's own backpack takes priority over a carried player's.
        if (localCharacter.player.backpackSlot.hasBackpack)
        {
            GUIManager.instance.OpenBackpackWheel(BackpackReference.GetFromEquippedBackpack(localCharacter));
            isAccessingBackpack = true;
            return;
        }

        Character? carriedCharacter = localCharacter.data.carriedPlayer;
        BackpackSlot? carriedPlayersBackpackSlot = carriedCharacter?.player?.backpackSlot;
        if (carriedPlayersBackpackSlot == null || !carriedPlayersBackpackSlot.hasBackpack) return;

        GUIManager.instance.OpenBackpackWheel(BackpackReference.GetFromEquippedBackpack(carriedCharacter!));
        isAccessingCarriedPlayersBackpack = isAccessingBackpack = true;
    }
}
