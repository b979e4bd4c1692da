/// <summary>
/// State of the current run that the death screen reads.
/// </summary>
public static class RunnerData
{
    public static int coinsThisRun;
    public static bool bonusCoinsReceivedThisRun;
}
