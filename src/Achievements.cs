/*
 * Gives a lazily created shared instance for authentication checks, achievement progress and
 * leaderboard scores; these methods have empty bodies, and the two private achievement helpers
 * return false.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievements
{
    static Achievements instance;

    public Achievements()
    {
    }

    public static Achievements Instance
    {
        get
        {
            // The first read creates the instance and stores it; every later read returns that
            // same object.
            return instance != null ? instance : (instance = new Achievements());
        }
    }

    public void checkAuthentication()
    {
    }

    private void processAuthentication(bool success)
    {
    }

    // ACHIEVEMENT - increment by step
    private bool increment(string label, int steps = 1)
    {
        return false;
    }

    // ACHIEVEMENT - report progress
    private bool reportProgress(string label, float pct = 100)
    {
        return false;
    }

    // LEADERBOARD - score
    public void recordScore(int score, int rounds)
    {
    }
}
