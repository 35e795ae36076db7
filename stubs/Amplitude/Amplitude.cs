// Stands in for the Amplitude analytics SDK: logEvent prints the event to standard output instead of sending it; init sets nothing up.
using System;
using System.Collections.Generic;
using System.Linq;

public class Amplitude {
	public static Amplitude Instance { get; } = new Amplitude();

	public bool logging;

	public void init(string apiKey) {
	}

	public void logEvent(string evt, Dictionary<string, object> properties) {
		Console.WriteLine("Amplitude: " + evt + " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}");
	}
}
