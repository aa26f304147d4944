/// <summary>
/// Which graphics an object shows. Undefined is the starting value, so the first switch to High or
/// Low always applies.
/// </summary>
public enum DetailMode
{
	Undefined,
	High,
	Low
}
