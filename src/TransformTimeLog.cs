/// <summary>
/// Adds an empty virtual Awake that subclasses can override and reach through base.
/// </summary>
public class TransformTimeLog : BaseTimeLog
{
    protected virtual void Awake()
    {
    }
}
