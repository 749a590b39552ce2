using System;

/// <summary>
/// Thresholds the rate popup waits for: sessions played and the length of the last match.
/// </summary>
[Serializable]
public class RatePopupValues
{
    public int minSessionCount;
    public int minPlayTime;
}
