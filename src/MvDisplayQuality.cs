/// <summary>
/// Display quality levels, spaced by 10: MvDisplayQualityHelper.GetFromInt splits at 5/15/25 and
/// the options panel maps Low..High with InverseLerp(10, 30).
/// </summary>
public enum MvDisplayQuality
{
	None = 0,
	Low = 10,
	Medium = 20,
	High = 30,
}
