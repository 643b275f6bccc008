/// <summary>
/// Receives the remaining ammunition count through onAmmunitionAmountChanged.
/// </summary>
public interface AmmunitionAmountListener {
	void onAmmunitionAmountChanged(int remainingAmmunition);
}
