/// <summary>
/// A pair of values, written to JSON as {"Item1":..,"Item2":..}; the post-back link sends its key and the
/// command this way.
/// </summary>
public sealed class b<T1, T2>
{
    public b(T1 a, T2 b)
    {
        this.Item1 = a;
        this.Item2 = b;
    }

    public T1 Item1 { get; }
    public T2 Item2 { get; }
}
