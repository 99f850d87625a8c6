/*
 * Requirement asset that passes or fails depending on whether its assigned cooldown is charging,
 * with the chosen operation selecting which of the two states counts as success.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CooldownRequirement", menuName = ("Requirements/CooldownRequirement"))]
public class CooldownRequirement : RequirementBase
{
    public enum OperationType
    {
        IsCharging,
        IsNotCharging
    }

    [SerializeField] private Cooldown _cooldown;
    [SerializeField] private OperationType _operation;

    public override bool Check()
    {
        switch (_operation)
        {
            case OperationType.IsCharging:
                return _cooldown.IsCharging;
            case OperationType.IsNotCharging:
                return !_cooldown.IsCharging;
            default:
                // Only an enum value outside the two members, such as one cast from an integer,
                // reaches here.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
