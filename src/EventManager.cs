public class EventManager
{
    public static EventManager Instance = new EventManager();

    public void TriggerOnContinue() { }
}
