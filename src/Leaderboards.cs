/// <summary>
/// Lazily created singleton whose recordScore only checks whether the local Social user is
/// authenticated.
/// </summary>
public class Leaderboards
{
	private static Leaderboards instance;

	public static Leaderboards Instance => instance ?? (instance = new Leaderboards());

	public void recordScore(int score)
	{
		if (UnityEngine.Social.localUser.authenticated)
		{
		}
	}
}
