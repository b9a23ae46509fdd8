using Unity.Netcode;

public partial class TurnIndicator : NetworkBehaviour
{
    /// <summary>Every client shows the given text on the turn indicator, with its SFX.</summary>
    [ClientRpc]
    private void UpdateTurnIndicator_ClientRpc(string _content, TurnIndicatorSfx _sfx)
    {
        // Returns early when NetworkManager is null or no longer listening.
        if (NetworkManager?.IsListening != true) return;

        UpdateTurnIndicator(_content, _sfx);
    }
}
