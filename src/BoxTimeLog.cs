/// <summary>
/// An empty subclass that uses BaseTimeLog's inherited load flag unchanged.
/// </summary>
public class BoxTimeLog : BaseTimeLog
{
}
