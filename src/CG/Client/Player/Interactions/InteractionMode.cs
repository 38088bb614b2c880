/*
 * The local player's interaction mode, which LocalPlayer.SetInteractionMode passes to
 * InteractionModeChanged listeners.
 */
namespace CG.Client.Player.Interactions
{
    public enum InteractionMode { None, Interacting }
}
