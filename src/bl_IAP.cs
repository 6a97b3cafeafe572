/// <summary>
/// In-app purchases. No store is here and nothing in the game buys the removal of ads,
/// so ads stay on, as for a player who has not paid.
/// </summary>
public static class bl_IAP
{
    #region Public Variables
    public static bool useAds = true;
    #endregion
}
