using System;

/// <summary>
/// Carries game events to the active tutorial: TriggerOnContinue moves it to its next step.
/// </summary>
public class EventManager
{
    public static readonly EventManager Instance = new EventManager();

    public event Action OnContinue;

    public void TriggerOnContinue()
    {
        if (OnContinue != null)
        {
            OnContinue();
        }
    }
}
