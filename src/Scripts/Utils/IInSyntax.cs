public interface IInSyntax<T>
{
    T Id { get; }
    IGotoSyntax<T> Goto(T stateId);
}
