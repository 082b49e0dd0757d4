// Stand-in for the game's input mapping (global namespace): the player's actions, read through UnityEngine.Input
// by key name.
public enum InputAction
{
    Interact
}
