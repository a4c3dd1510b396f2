// A price or an award in cash and gold
[System.Serializable]
public class Cost
{
    public int cashValue;
    public int goldValue;

    public Cost()
    {
    }

    public Cost(int cash, int gold)
    {
        cashValue = cash;
        goldValue = gold;
    }

    public bool IsFree()
    {
        return cashValue <= 0 && goldValue <= 0;
    }

    public bool IsCash()
    {
        return cashValue > 0;
    }

    public bool IsGold()
    {
        return goldValue > 0;
    }

    // What is missing from have to pay need
    public static Cost GetDeltaCostBetween(Cost have, Cost need)
    {
        return new Cost(System.Math.Max(0, need.cashValue - have.cashValue), System.Math.Max(0, need.goldValue - have.goldValue));
    }

    public static Cost operator *(Cost cost, int count)
    {
        return new Cost(cost.cashValue * count, cost.goldValue * count);
    }

    public override string ToString()
    {
        return "Cost(cash: " + cashValue + ", gold: " + goldValue + ")";
    }
}
