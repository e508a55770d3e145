/// <summary>
/// An ability bound to an input slot: pressing its button starts it, releasing cancels it.
/// </summary>
public interface ICarAbility
{
    void StartAbility();
    void CancelAbility();
}
