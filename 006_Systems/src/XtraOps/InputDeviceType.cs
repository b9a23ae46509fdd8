namespace XtraOps
{
    /// <summary>The kind of device the player uses; glyph tables are keyed "Action.InputDeviceType".</summary>
    public enum InputDeviceType
    {
        /// <summary>
        /// Also the kind reported before any device is seen and for devices that are not
        /// recognised.
        /// </summary>
        Keyboard,
        Mouse,
        Touch,
        PS,
        Playstation,
        XBox,
        XInput,
        Switch,
        SteamDeck,
    }
}
