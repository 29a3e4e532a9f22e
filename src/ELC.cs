/// <summary>
/// Holds fixed fractional step sizes, each the reciprocal of a power of two from 1/2 to 1/256.
/// </summary>
public class ELC
{
	public const float CELL256 = 1f / 256f;
	public const float CELL128 = 1f / 128f;
	public const float CELL64 = 1f / 64f;
	public const float CELL32 = 1f / 32f;
	public const float CELL16 = 1f / 16f;
	public const float CELL8 = 1f / 8f;
	public const float CELL4 = 1f / 4f;
	public const float CELL2 = 1f / 2f;
}
