using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Lazily created singleton shared by the static Start/Snap/Stop/Print wrappers; one timeline, so
/// nested or overlapping profiles share the same records.
/// </summary>
public class ProfileModel 
{
    private static ProfileModel _instance;
    public static ProfileModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProfileModel();
            }
            return _instance;
        }
    }

    #region Fields
    /// <summary>
    /// Accumulated seconds per label; repeated snaps with the same label add up rather than
    /// overwrite.
    /// </summary>
    Dictionary<string, float> records;
    StringBuilder stringBuilder;
    float timeStart;
    float timeStop;
    float timeLast;
    #endregion

    #region Initiialize
    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileModel"/> class.
    /// </summary>
    public ProfileModel()
	{
		records = new Dictionary<string, float>();
		stringBuilder = new StringBuilder();
		timeStart = 0;
		timeStop = 0;
		// Seeded so a snap before any start measures from construction time rather than from zero.
		timeLast = Time.realtimeSinceStartup;
	}
    #endregion

    #region Public
    /// <summary>
    /// Starts the record.
    /// </summary>
    /// <param name="reset">If set to <c>true</c> reset.</param>
    public void start(bool reset = true)
	{
		// Passing false keeps earlier totals so several start/stop runs can accumulate into the
		// same labels.
		if (reset)
		{
			records.Clear();
		}
		this.timeStart = Time.realtimeSinceStartup;
		// The first snap after start measures from the start time, not from the last snap of a
		// previous run.
		this.timeLast = this.timeStart;
	}

	/// <summary>
	/// Snap the current time for the given label.
	/// </summary>
	/// <param name="label">Label.</param>
	public void snap(string label)
	{
		// Each snap records the time since the previous snap or start, e.g. snaps at 1.0s and 1.3s
		// after a start at 0.5s give 0.5s and 0.3s.
		var t = Time.realtimeSinceStartup;
		var dt = (t - timeLast);
		timeLast = t;

		if (records.ContainsKey(label))
		{
			records[label] += dt;
		}
		else
		{
			records[label] = dt;
		}
	}

	/// <summary>
	/// Stop the specified label.
	/// </summary>
	/// <param name="label">Label.</param>
	/// <param name="output">If set to <c>true</c> output.</param>
	public void stop(string label, bool output = false)
	{
		// An empty label stops the total timer without adding a segment; a null label still
		// reaches snap and the dictionary lookup throws.
		if (label != string.Empty)
		{
			this.snap(label);
		}
		this.timeStop = Time.realtimeSinceStartup;
		if (output)
		{
			this.print();
		}
	}

	/// <summary>
	/// Stop.
	/// </summary>
	public void stop()
	{
		this.timeStop = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Debuging information about the recorder.
	/// </summary>
	/// <returns>A <see cref="string"/> that represents the current <see cref="ProfileModel"/>.</returns>
	/// <param name="ms">If set to <c>true</c> ms.</param>
	/// <param name="places">Places.</param>
	public string ToString(bool ms, int places = 4)
	{
		// Recorded values are seconds; ms multiplies by 1000, so 0.0125s prints as 12.5.
		float multiplier = ms?1000f:1f;
		// The builder is reused between calls, so it is emptied first; the returned string is a
		// copy.
		this.stringBuilder.Remove(0, this.stringBuilder.Length);
		this.stringBuilder.Append("Total Time: ");
		if (ms){ this.stringBuilder.Append("(ms) "); }
		// Total spans start to the last stop; before any stop it can be negative or stale.
		this.stringBuilder.Append( Formatter.commaSep(multiplier * (this.timeStop - this.timeStart), places) );
		foreach (var itr in this.records)
		{
			this.stringBuilder.Append("\n\t");
			this.stringBuilder.Append(itr.Key);
			this.stringBuilder.Append(": ");
			this.stringBuilder.Append( Formatter.commaSep(multiplier * itr.Value , places) );
		}
		return this.stringBuilder.ToString();
	}

	/// <summary>
	/// Print the specified ms and places.
	/// </summary>
	/// <param name="ms">If set to <c>true</c> ms.</param>
	/// <param name="places">Places.</param>
	public void print(bool ms = false, int places = 4)
	{
		Debug.Log(this.ToString(ms, places));
	}
	#endregion

	#region Static Public
	/// <summary>
	/// Starts the profile record.
	/// </summary>
	public static void Start()
	{
		ProfileModel.Instance.start();
	}

	/// <summary>
	/// Snaps the profile record with a label.
	/// </summary>
	/// <param name="label">Label.</param>
	public static void Snap(string label)
	{
		ProfileModel.Instance.snap(label);
	}

	/// <summary>
	/// Stop the specified label and output.
	/// </summary>
	/// <param name="label">Label.</param>
	/// <param name="output">If set to <c>true</c> output.</param>
	public static void Stop(string label, bool output = true)
	{
		ProfileModel.Instance.stop(label, output);
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public static void Stop()
	{
		ProfileModel.Instance.stop();
	}

	/// <summary>
	/// Prints the profile record to the debug log.
	/// </summary>
	public static void Print(bool ms, int places = 4)
	{
		ProfileModel.Instance.print(ms, places);
	}
	#endregion
}
