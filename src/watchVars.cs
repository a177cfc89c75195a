/// <summary>
/// Named watch values that register themselves with DebugConsole under their name while being
/// constructed; each subclass holds one float, int or bool and returns it boxed as an object from
/// GetValue for display.
/// </summary>
public abstract class WatchVar
{
    public abstract object GetValue();
    
    private string _name = "Default WatchVar";
    public WatchVar(string name)
    {
        _name = name;
        DebugConsole.RegisterWatchVar(_name, this);
    }

    /// <summary>
    /// Setting Name later changes only the stored name; the registration made in the constructor
    /// under the original name is not redone here.
    /// </summary>
    public string Name {
        get { return _name; }
        set { _name = value; }
    }
}

public class WatchFloat : WatchVar
{
    private float _value = 0;
    public WatchFloat(string name) : base(name) {}
    
    public float Value {
        get { return _value; }
        set { _value = value; }
    }
    
    public override object GetValue()
    {
        return _value;
    }
}

public class WatchInt : WatchVar
{
    private int _value = 0;
    public WatchInt(string name) : base(name) {}
    
    public int Value {
        get { return _value; }
        set { _value = value; }
    }
    
    public override object GetValue()
    {
        return _value;
    }
}

public class WatchBool : WatchVar
{
    private bool _value = false;
    public WatchBool(string name) : base(name) {}
    
    public bool Value {
        get { return _value; }
        set { _value = value; }
    }
    
    public override object GetValue()
    {
        return _value;
    }
}
