/// <summary>
/// Something a mech can switch on and off.
/// </summary>
public interface ITarget
{
    /// <summary>
    /// Switches this target on; Deactivate switches it back off.
    /// </summary>
    void Activate();
    void Deactivate();
}
