/*
 * Requirement asset that compares the user's current amount of one resource, read from GameApp
 * user data on every Check, with a fixed amount using the configured operator.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ResourceRequirement", menuName = ("Requirements/ResourceRequirement"))]
public class ResourceRequirement : RequirementBase
{
    public enum OperationType
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual
    }

    [SerializeField] private Resource _type;
    [SerializeField] private OperationType _operation;
    [SerializeField] private int _amount;

    public Resource Type => _type;
    public OperationType Operation => _operation;
    public int Amount => _amount;

    /// <summary>
    /// The stored value is the left operand: with GreaterOrEqual and Amount 100, a user holding 100
    /// passes, while Less would fail.
    /// </summary>
    public override bool Check()
    {
        switch (Operation)
        {
            case OperationType.Equal:
                return GameApp.Instance.UserData.Get(Type) == Amount;
            case OperationType.NotEqual:
                return GameApp.Instance.UserData.Get(Type) != Amount;
            case OperationType.Less:
                return GameApp.Instance.UserData.Get(Type) < Amount;
            case OperationType.LessOrEqual:
                return GameApp.Instance.UserData.Get(Type) <= Amount;
            case OperationType.Greater:
                return GameApp.Instance.UserData.Get(Type) > Amount;
            case OperationType.GreaterOrEqual:
                return GameApp.Instance.UserData.Get(Type) >= Amount;
            default:
                // Only an enum value outside the six members, such as one cast from an integer,
                // reaches here.
                throw new ArgumentOutOfRangeException();
        }
    }
}
