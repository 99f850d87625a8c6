/*
 * Wraps a coroutine so that its last yielded value can be read as a typed result once it finishes.
 */
using System.Collections;

public class ResultEnumerator<TResult> : IEnumerator
{
    private readonly IEnumerator _coroutine;

    public object Current
    {
        get { return _coroutine.Current; }
    }

    bool _isFinished;
    TResult _result;

    public bool IsFinished
    {
        get { return _isFinished; }
    }

    public TResult Result
    {
        get { return _result; }
    }

    public ResultEnumerator(IEnumerator coroutine)
    {
        _coroutine = coroutine;
        _result = default(TResult);
        _isFinished = false;
    }

    public bool MoveNext()
    {
        var value = _coroutine.MoveNext();
        if (!value)
        {
            // For C# iterators, Current still holds the last yielded value after the final
            // MoveNext. For example, a final yield return 5 gives Result 5, while a value of
            // another type makes the cast throw.
            _result = (TResult)Current;
            _isFinished = true;
        }

        return value;
    }

    public void Reset()
    {
        _isFinished = false;
        _result = default(TResult);
        _coroutine.Reset();
    }
}
