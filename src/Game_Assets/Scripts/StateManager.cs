using UnityEngine;

// keeps screens from opening over each other: each screen flags itself open,
// and a screen is only available when it isn't open already and nothing is loading.
public static class StateManager {

	private static bool loading = false;
	private static bool carSelect = false;
	private static bool controlSelect = false;
	private static bool returnButton = false;
	private static bool advert = false;

	public static void loadingStarted() { loading = true; }
	public static void loadingFinished() { loading = false; }

	public static void carSelectOpen() { carSelect = true; }
	public static void carSelectClosed() { carSelect = false; }

	public static void controlSelectOpened() { controlSelect = true; }
	public static void controlSelectClosed() { controlSelect = false; }

	public static void returnButtonOpen() { returnButton = true; }
	public static void returnButtonClosed() { returnButton = false; }

	public static void advertOpened() { advert = true; }
	public static void advertClosed() { advert = false; }

	public static bool carSelectAvailable { get { return !carSelect && !loading; } }
	public static bool controlSelectAvailable { get { return !controlSelect && !loading; } }
	public static bool returnButtonAvailable { get { return !returnButton && !loading; } }
	public static bool advertAvailable { get { return !advert && !loading; } }
}
