/// <summary>
/// Static event-sending calls with empty bodies, so calling them does nothing.
/// </summary>
public class Analytics
{
    static public void SendEvent(string name)
    {

    }
    static public void SendEvent(string name, float value)
    {
        
    }
}
