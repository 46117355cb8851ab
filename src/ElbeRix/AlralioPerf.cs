/// <summary>
/// Base for a value stored under a string key: value only reads and writes the field, and
/// subclasses implement Save and Load(default).
/// </summary>
public abstract class AlralioPerf<T>
{
    protected string _key;
    protected T _value;

    public AlralioPerf(string key)
    {
        _key = key;
    }

    public T value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
        }
    }

    public abstract void Save();

    public abstract void Load(T defaultValue);
}
