/*
 * Chainable syntax for a transition to a state, with a guard and an action.
 */
using System;

public interface IGotoSyntax<T>
{
    IGotoSyntax<T> Goto(T stateId);
    IGotoSyntax<T> IfGuard(Func<bool> action);
    IGotoSyntax<T> Execute(Action action);
}
