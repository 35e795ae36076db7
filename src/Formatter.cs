/*
 * Formats numbers with comma grouping through the invariant culture, so the device locale never
 * changes the output.
 */
using System.Globalization;

/// <summary>
/// Numbers with thousands separators: 1234 gives "1,234".
/// </summary>
public static class Formatter {
	public static string commaSep(int value) {
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The places argument sets the number of decimals: 1234.567f with 2 gives "1,234.57".
	/// </summary>
	public static string commaSep(this float value, int places) {
		return value.ToString("N" + places, CultureInfo.InvariantCulture);
	}
}
