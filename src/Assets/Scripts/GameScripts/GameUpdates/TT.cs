using UnityEngine;

// NGUI colour tags: wrap text in [rrggbb] ... [-]
public static class TT {

	public static string red(string s) { return "[ff0000]" + s + "[-]"; }
	public static string green(string s) { return "[00ff00]" + s + "[-]"; }
	public static string blue(string s) { return "[3399ff]" + s + "[-]"; }		// lighter highlight blue
	public static string realBlue(string s) { return "[0000ff]" + s + "[-]"; }
	public static string white(string s) { return "[ffffff]" + s + "[-]"; }
}
