/*
 * Runs Awake once, then treats each input line as one frame: it sets keys and state, calls the
 * plugin's Update, and prints whether the open wheel shows the local character's own or the
 * carried backpack.
 */
#:project ../src/EasyBackpack.csproj
#:property PublishAot=false
// Plays the loader and the game: a line of input is a frame of held keys, "wearing", "carrying", "dead".
using EasyBackpack;
using UnityEngine;

Entry plugin = new();
plugin.SendMessage("Awake");
Character localCharacter = Character.localCharacter = new();
Character carriedCharacter = new() { player = { backpackSlot = { hasBackpack = true } } };
BackpackWheel wheel = GUIManager.instance.backpackWheel;

while (Console.ReadLine() is string line)
{
    string[] words = line.Split(' ');
    Input.SetKeysHeld(words.Where(word => word.Length == 1).Select(Enum.Parse<KeyCode>));
    localCharacter.player.backpackSlot.hasBackpack = words.Contains("wearing");
    localCharacter.data.carriedPlayer = words.Contains("carrying") ? carriedCharacter : null;
    localCharacter.data.dead = words.Contains("dead");

    plugin.SendMessage("Update");
    // The wheel's Update follows the plugin's, so a wheel opened this frame is checked at once.
    if (wheel.open) wheel.SendMessage("Update");
    Console.WriteLine($"{line} -> {(!wheel.open ? "closed" : wheel.backpack.owner == localCharacter ? "own" : "carried")}");
}
