/// <summary>
/// Kinds of wild-card booster, and a Booster pairing one kind with its count.
/// </summary>
public enum WildCardType
{
	CoinReward,
	DoubleDaub,
	SingleDaub,
	DoublePayout,
	InstantWin
}

public class Booster {
	public WildCardType type;
	public int count;

	public Booster (WildCardType type, int count) {
		this.type = type;
		this.count = count;
	}
}
