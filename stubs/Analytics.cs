// Stand-in for the game's analytics service (Analytics): prints the events instead of sending them.
public static class Analytics
{
    public static void StartSession()
    {
        System.Console.WriteLine("Analytics: session started");
    }

    public static void LogEvent(string eventName)
    {
        System.Console.WriteLine("Analytics: " + eventName);
    }
}
