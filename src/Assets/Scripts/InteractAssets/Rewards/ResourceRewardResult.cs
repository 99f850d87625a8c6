/// <summary>
/// Result of a resource reward, holding the resource type and the amount the reward reports.
/// </summary>
public class ResourceRewardResult : RewardResult
{
    public virtual Resource Type { get; private set; }
    public int Amount { get; private set; }

    public ResourceRewardResult(Resource type, int amount)
    {
        Type = type;
        Amount = amount;
    }
}
