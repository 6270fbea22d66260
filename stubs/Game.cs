// A plain stand-in for the game's own classes.
#nullable disable
using UnityEngine;

public class Character : MonoBehaviour
{
    public static Character localCharacter;
    public CharacterData data = new();
    public Player player = new();
}

public class CharacterData
{
    public bool passedOut, dead;
    public Item currentItem;
    public Character carriedPlayer;
}

public class Player
{
    public BackpackSlot backpackSlot = new();
}

public class BackpackSlot
{
    public bool hasBackpack;
}

public class Item : MonoBehaviour;

public class Backpack : Item;

public struct BackpackReference
{
    public Character owner;

    public static BackpackReference GetFromEquippedBackpack(Character character) => new() { owner = character };
}

public class GUIManager
{
    public static GUIManager instance = new();
    public BackpackWheel backpackWheel = new();

    public void OpenBackpackWheel(BackpackReference backpack)
    {
        backpackWheel.backpack = backpack;
        backpackWheel.open = true;
    }
}

public class BackpackWheel : MonoBehaviour
{
    public BackpackReference backpack;
    public bool open;

    public void Update()
    {
        // The wheel stays open while its interact key is held and its backpack is worn.
        open = Input.GetKey(KeyCode.E);
        if (!backpack.owner.player.backpackSlot.hasBackpack) open = false;
    }
}
