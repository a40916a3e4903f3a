// Stands in for the Google Analytics service: a plain stand-in, not Google's code.
using UnityEngine;
using System.Collections.Generic;

public class GoogleAnalytics {
	static GoogleAnalytics instance;
	public static GoogleAnalytics Instance {
		get {
			if (instance == null) instance = new GoogleAnalytics();
			return instance;
		}
	}

	public List<string> hits = new List<string>();

	public void LogEvent(string category, string action) {
		string hit = category + ": " + action;
		hits.Add(hit);
		Debug.Log("GoogleAnalytics event: " + hit);
	}

	public void LogScreen(string name) {
		string hit = "Screen: " + name;
		hits.Add(hit);
		Debug.Log("GoogleAnalytics " + hit);
	}
}
