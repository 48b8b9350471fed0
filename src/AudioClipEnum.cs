/// <summary>
/// Identifies sound clips for combat, movement and interface events.
/// </summary>
public enum AudioClipEnum {
	SHOOT,
	EXPLOSION,
	RICOCHET,
	MOVEMENT,
	RAM,
	UI_ARROW,
	UI_LEVEL,
	UI_PLAY,
	UI_CANCEL
}
