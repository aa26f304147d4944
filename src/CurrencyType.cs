/// <summary>
/// Primary is coins (Var.totalScore), Secondary is gems (Var.secondCurrency).
/// </summary>
public enum CurrencyType
{
	Primary,
	Secondary
}
