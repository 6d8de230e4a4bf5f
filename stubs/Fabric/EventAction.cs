// Stand-in for the Fabric audio plug-in's EventAction and DSPType enums (the values the game posts).
namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		FadeOut,
		SetVolume,
		SetParameter,
		SetSwitch,
		// Chest.cs posts (EventAction)32 with a pitch value (1..2) just before playing "fx/stud/eject",
		// the same pattern Studs.cs writes as SetPitch before "props/stud/pickup"; so 32 is SetPitch.
		SetPitch = 32
	}

	public enum DSPType
	{
		LowPass,
		// AIAgent.cs spells it LowPass, SwingMeter.cs Lowpass: both name the same filter.
		Lowpass = LowPass
	}
}
