/// <summary>
/// Holds a single value of type T, readable and writable through the property or the SetRoot and
/// GetRoot pair.
/// </summary>
public class ChainOfResponsibility<T>
{
    T _source;
    public T source { get => _source; set => _source = value; }

    public void SetRoot(T root) => _source = root;
    public T GetRoot() => _source;
}
