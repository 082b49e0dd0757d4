// Stand-in for the game's rundown (global namespace): the expedition the lobby has chosen.
using GameData;

public enum eRundownTier
{
    TierA = 1,
    TierB,
    TierC,
    TierD,
    TierE
}

public struct pActiveExpedition
{
    public eRundownTier tier;

    public int expeditionIndex;
}

public static class RundownManager
{
    private static pActiveExpedition s_activeExpedition;

    public static ExpeditionInTierData ActiveExpedition { get; private set; } = new();

    public static ExpeditionBalanceData ActiveExpeditionBalanceData = new();

    public static bool ExpeditionIsStarted;

    public static pActiveExpedition GetActiveExpeditionData() => s_activeExpedition;

    public static void SetActiveExpedition(pActiveExpedition expPackage, ExpeditionInTierData expTierData = null)
    {
        s_activeExpedition = expPackage;
        ActiveExpedition = expTierData ?? new();
    }
}
