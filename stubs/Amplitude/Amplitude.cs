// Stands in for the Amplitude analytics SDK: init prints the API key and logEvent the event to standard output instead of sending them.
using System;
using System.Collections.Generic;
using System.Linq;

public class Amplitude {
	public static Amplitude Instance { get; } = new Amplitude();

	public bool logging;

	public void init(string apiKey) {
		Console.WriteLine("Amplitude: init " + apiKey);
	}

	public void logEvent(string evt, Dictionary<string, object> properties) {
		Console.WriteLine("Amplitude: " + evt + " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}");
	}
}
