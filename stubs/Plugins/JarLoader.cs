// Stands in for the game's Android plug-in (JarLoader): a plain stand-in, not that code.

public static class JarLoader {
	public static float density;	// set by the host; 0 when none

	public static float GetDensity() {
		return density;
	}
}
