// Stand-in for the FlurryAnalytics SDK, an analytics service that is not rebuilt: events are printed.
using System;

public class FlurryAnalytics
{
	static readonly FlurryAnalytics instance = new FlurryAnalytics();

	public static FlurryAnalytics Instance() => instance;

	public void LogEvent(string eventName) => Console.WriteLine("Flurry event: " + eventName);
}
